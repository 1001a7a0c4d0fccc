/*
 * Plain data record pairing an object name with text and a Vector3 offset.
 */
using UnityEngine;
using System;

/// <summary>
/// Lets Unity serialize these public fields, such as when showing them in the Inspector.
/// </summary>
[System.Serializable]
public class SafetyFeature {
    public string objectName;
    public string text;
    public Vector3 offset;
    
    public SafetyFeature(string objectName, string text, Vector3 offset) {
        this.objectName = objectName;
        this.text = text;
        this.offset = offset;
    }
}
