/*
 * Destroys its game object two seconds after the component is enabled.
 */
using BayatGames.SaveGameFree;
using UnityEngine;
using UnityEngine.UI;

public class ParticleDie : MonoBehaviour
{
    private void OnEnable()
    {
        Destroy(gameObject, 2f);
    }
}
