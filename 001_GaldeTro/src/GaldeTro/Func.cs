/*
 * Adds an IndexOf extension for arrays that returns the first index whose element Equals the given
 * one, or -1 when none matches.
 */
using System;
using UnityEngine;
using GaldeTro.Net;
using TMPro;
using GaldeTro.Protobuf;
using System.Xml.Serialization;
using LoadScene;
using System.Security.Cryptography;

namespace GaldeTro
{
    public static class Func
    {
        public static int IndexOf<T>(this T[] arr, T elem)
        {
            for (int i = 0; i < arr.Length; i++)
            {
                if (arr[i].Equals(elem)) { return i; }
            }
            return -1;
        }
    }
}
