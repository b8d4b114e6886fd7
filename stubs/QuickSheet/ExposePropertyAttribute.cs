// Stand-in for UnityQuickSheet's ExposePropertyAttribute, which only shows a property in the
// inspector.
using System;

[AttributeUsage(AttributeTargets.Property)]
public class ExposePropertyAttribute : Attribute { }
