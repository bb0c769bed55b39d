/*
 * Attaches a minimum value to a single field as a PropertyAttribute.
 */
using UnityEngine;
using System;

[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public class TOD_MinAttribute : PropertyAttribute
{
    public float min;
    public TOD_MinAttribute(float min)
    {
        this.min = min;
    }
}
