/*
 * Keeps a Tenjin API key and, once it is set, uses it to get the Tenjin instance for connecting,
 * sending events and opting in. While the key is null, connect and opt in do nothing and sending
 * only logs a message.
 */
using UnityEngine;

public class TenjinManager
{
    private string apiKey = null;
    public void SetApiKey(string apiKey)
    {
        this.apiKey = apiKey;
        // Setting the key connects right away.
        ConnectTenjin();
    }

    public void ConnectTenjin()
    {
        if (apiKey != null)
        {
            BaseTenjin tenjin = Tenjin.getInstance(apiKey);
            tenjin.Connect();
        }
    }

    public void SendEvent(string eventName, string value = null)
    {
        if (apiKey != null)
        {
            BaseTenjin tenjin = Tenjin.getInstance(apiKey);
            if (value != null)
            {
                tenjin.SendEvent(eventName, value);
            }
            else
            {
                tenjin.SendEvent(eventName);
            }
        }
        else
        {
            Debug.Log("Tenjin API Key : (null), Can't send event");
        }
    }

    public void GrantGDPR()
    {
        if(apiKey != null)
        {
            BaseTenjin tenjin = Tenjin.getInstance(apiKey);

            //GDPR consent
            tenjin.OptIn();
        }
    }
}
