using System.Linq;
using UnityEngine;
using ScriptableObjectArchitecture;

/// <summary>
/// Singleton ScriptableObject implemented as Manager.
/// </summary>
/// <typeparam name="T">Type of manager object</typeparam>
/// <remarks>All implemented managers should implement CreateAssetMenu with type T</remarks>
public abstract class Manager<T> : ScriptableObject where T : ScriptableObject
{
    /// <summary>
    /// Resolves lazily. It uses an instance already loaded first, then the first one found under
    /// Resources/Managers/. It is null if neither exists.
    /// </summary>
    private static T _instance;
    public static T SO
    {
        get
        {
            if (_instance == null) {
                _instance = Resources.FindObjectsOfTypeAll<T> ().FirstOrDefault ();

                if (_instance == null) {
                    _instance = Resources.LoadAll<T> ("Managers/").FirstOrDefault ();
                }
            }

            return _instance;
        }
    }
}
