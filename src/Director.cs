/*
 * An empty MonoBehaviour; its Start and Update do nothing.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

public class Director : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
        
    }
}
