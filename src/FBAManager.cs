/*
 * Wraps the Facebook SDK: CheckActivation initializes it or, if it is already initialized, reports
 * an app activation, and TrackEvent logs app events. Events tracked before initialization finishes
 * are queued in two lists, one for plain names and one for names with parameters. InitCallback
 * replays and empties those lists once the SDK reports it is initialized. OnHideUnity pauses and
 * resumes game time when the SDK hides or shows the game.
 */
using System.Collections.Generic;
using UnityEngine;
using Facebook;
using Facebook.Unity;

public class FBAManager
{
    /// <summary>
    /// Plain event names queued while the SDK is not initialized, replayed in insertion order.
    /// </summary>
    private List<string> storedEvent = new List<string>();
    private List < KeyValuePair<string, Dictionary<string, object >>> storedComplexEvent = new List<KeyValuePair<string, Dictionary<string, object>>>();

    public void CheckActivation()
    {
        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            FB.Init(this.InitCallback, this.OnHideUnity);
        }
        else
        {
            // Already initialized, signal an app activation App Event
            FB.ActivateApp();
        }
    }

    private void InitCallback()
    {
        if (FB.IsInitialized)
        {
            // Signal an app activation App Event
            FB.ActivateApp();

            // This runs only after the initialized check, so the replayed TrackEvent calls log
            // directly instead of being queued again.
            TrackStoredEvent();
        }
        else
        {
            Debug.Log("Failed to initialize the Facebook SDK");
        }
    }

    public void TrackEvent(string eventName, Dictionary<string, object> eventParam = null)
    {
        if (!FB.IsInitialized)
        {
            //store it before init finish
            if(eventParam != null)
            {
                KeyValuePair<string, Dictionary<string, object>> tmpKey = new KeyValuePair<string, Dictionary<string, object>>(eventName, eventParam);
                storedComplexEvent.Add(tmpKey);
            }
            else
            {
                storedEvent.Add(eventName);
            }

            return;
        }

        if(eventParam != null)
        {
            //log event with parameters
            FB.LogAppEvent(eventName, null, eventParam);
        }
        else
        {
            //log event
            FB.LogAppEvent(eventName);
        }
    }

    /// <summary>
    /// All plain events are sent before any event with parameters, so the order across the two
    /// lists is not kept.
    /// </summary>
    private void TrackStoredEvent()
    {
        for(int i = 0; i < storedEvent.Count; i++)
        {
            TrackEvent(storedEvent[i]);
        }
        storedEvent.Clear();

        for (int i = 0; i < storedComplexEvent.Count; i++)
        {
            TrackEvent(storedComplexEvent[i].Key, storedComplexEvent[i].Value);
        }
        storedComplexEvent.Clear();
    }

    private void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            // Pause the game - we will need to hide
            Time.timeScale = 0;
        }
        else
        {
            // Resume the game - we're getting focus again
            Time.timeScale = 1;
        }
    }
}
