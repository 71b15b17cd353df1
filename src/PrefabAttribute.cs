/*
 * Declares a class-only attribute that stores one name string, set at construction and inherited
 * by subclasses.
 */
using System;

namespace ElreTix
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class PrefabAttribute : Attribute
    {
        public readonly string Name;

        public PrefabAttribute(string name)
        {
            this.Name = name;
        }
    }
}
