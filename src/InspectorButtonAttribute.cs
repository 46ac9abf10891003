/*
 * Field attribute storing a method name and a button width.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public class InspectorButtonAttribute : PropertyAttribute
{
    public static float kDefaultButtonWidth = 200;

    public readonly string MethodName;

    /// <summary>
    /// Takes the static default at creation; later changes to the default leave existing attributes
    /// unchanged.
    /// </summary>
    private float _buttonWidth = kDefaultButtonWidth;
    public float ButtonWidth
    {
        get { return _buttonWidth; }
        set { _buttonWidth = value; }
    }

    public InspectorButtonAttribute(string MethodName)
    {
        this.MethodName = MethodName;
    }
}
