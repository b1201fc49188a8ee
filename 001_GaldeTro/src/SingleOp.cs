/*
 * A MonoBehaviour whose Start and Update methods have empty bodies.
 */
using UnityEngine;
using GaldeTro;

public class SingleOp : MonoBehaviour
{
    void Start()
    {

    }
    void Update()
    {

    }
}
