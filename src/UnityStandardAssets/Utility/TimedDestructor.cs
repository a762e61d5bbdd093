/*
 * Destroys its GameObject m_TimeOut seconds after Awake, first detaching children when
 * m_DetachChildren is set so they outlive it.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

namespace UnityStandardAssets.Utility
{
    public class TimedDestructor : MonoBehaviour
    {
        [SerializeField] private float m_TimeOut = 1.0f;
        [SerializeField] private bool m_DetachChildren = false;


        private void Awake()
        {
            // Invoke uses scaled time, so a timeScale of 0 holds the destruction back.
            Invoke("DestroyNow", m_TimeOut);
        }


        private void DestroyNow()
        {
            if (m_DetachChildren)
            {
                transform.DetachChildren();
            }
            DestroyObject(gameObject);
        }
    }
}
