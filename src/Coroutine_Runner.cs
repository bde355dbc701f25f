/*
 * Lets Lua code wait on a Unity yield value, running an IEnumerator as a nested coroutine, then
 * invokes the Lua callback once the wait finishes.
 */
using System.Collections;
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;

public class Coroutine_Runner : MonoBehaviour {

    public void YieldAndCallback(object to_yield, LuaFunction callback)
    {
        StartCoroutine(coBody(to_yield, callback));
    }

    IEnumerator coBody(object to_yield, LuaFunction callback)
    {
        if (to_yield is IEnumerator)
        {
            yield return StartCoroutine((IEnumerator)to_yield);
        }
        else
        {
            yield return to_yield;  
        }

        callback.Call();
    }

}
