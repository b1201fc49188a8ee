/*
 * Holds shared objects that are reused: cached WaitForSeconds yields, a Message, a no-op action
 * and empty arrays, so callers do not allocate them each time.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using GaldeTro.Net;
using GaldeTro.Protobuf;

namespace GaldeTro
{
    public class Config
    {
        public static WaitForSeconds wait_3s = new WaitForSeconds(3);
        public static WaitForSeconds wait_1s = new WaitForSeconds(1);
        public static WaitForSeconds wait_0_5s = new WaitForSeconds(0.5f);
        public static WaitForSeconds wait_0_2s = new WaitForSeconds(0.2f);
        /// <summary>
        /// Only waits of 0.5 and 1 second reuse a cached object, matched by exact float equality;
        /// every other time, 3 and 0.2 included, allocates a new one.
        /// </summary>
        public static IEnumerator WaitForSeconds(float time)
        {
            switch (time)
            {
                case 0.5f:
                    yield return wait_0_5s;break;
                case 1f:
                    yield return wait_1s; break;
                default:
                    yield return new WaitForSeconds(time); break;
            }
        }

        public static Message message = new Message();

        public static Action doNothing = new Action(() => { });
        public static float[] floatEmpty = new float[0];
        public static int[] intEmpty = new int[0];
        public static string[] stringEmpty = new string[0];
    }
}
