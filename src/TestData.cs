/*
 * Holds public test-item fields and callbacks, and has no behaviour of its own.
 */
using System.Collections.Generic;
using UnityEngine;
using HealthEntities;
using UnityEngine.UI;
using System;

public class TestData : MonoBehaviour
{

    public bool isleft;
    public int index;
    public int maxIndex;
    public float min;
    public float five;

    public int count;

    public Sprite sprite;

    public Dictionary<int, OrientationType> tempDict;

    public Action lastAction;
    public Action nextAction;

    public Action<int> okAction;
}
