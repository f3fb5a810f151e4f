// Replacement for the level serializer plug-in: its two field attributes. [DoNotSerialize] keeps
// a field out of a save; [SerializeThis] puts a non-public field into it.
using System;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class)]
public class DoNotSerialize : Attribute { }

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class SerializeThis : Attribute { }
