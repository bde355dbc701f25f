/*
 * Lazily creates one shared instance per type argument T, for any class with a public
 * parameterless constructor.
 */
using System;
using UnityEngine;

public class Singleton<T> where T : class, new()
{
    private static T _instance;

    public static T Instance() {
        if (_instance == null) {
            _instance = Activator.CreateInstance<T>();
            if (_instance == null) {
                Debug.LogError("Failed to create the instance of " + typeof(T) + " as singleton!");
            }
        }
        return _instance;
    }

    /// <summary>
    /// After a release, the next Instance call builds a fresh object, while callers still holding
    /// the old one keep using it.
    /// </summary>
    public static void Release() {
        if(_instance != null) {
            _instance = null;
        }
    }  

    public Singleton() {
    }
}
