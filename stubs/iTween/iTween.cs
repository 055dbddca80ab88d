// Stand-in for the iTween animation add-on, written for this project so its scripts run on Mono with the
// Unity engine stand-in: the calls are accepted and nothing moves.
using System;
using System.Collections;
using UnityEngine;

public class iTween
{
    /// <summary>Name/value pairs into a Hashtable.</summary>
    public static Hashtable Hash(params object[] args)
    {
        if (args.Length % 2 != 0) throw new ArgumentException("iTween.Hash needs name/value pairs");
        var h = new Hashtable();
        for (int i = 0; i < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    /// <summary>Would animate the object from the given values to where it is: here it stays where it is.</summary>
    public static void MoveFrom(GameObject target, Hashtable args) { }
}
