/*
 * Reflection helpers that give an enum type's name count and its largest value.
 */
using UnityEngine;
using System;

public static class FEnum<T> {
    public static int Length {
        get { return System.Enum.GetNames(typeof(T)).Length; }
    }
    public static int HighestValue {
        get {
            int value = Int32.MinValue;
            Array values = System.Enum.GetValues(typeof(T));
            // Unboxing to int needs an int-backed enum; an empty enum returns Int32.MinValue.
            foreach (int x in values) {
                if (x > value) {
                    value = x;
                }
            }
            return value;
        }
    }
}
