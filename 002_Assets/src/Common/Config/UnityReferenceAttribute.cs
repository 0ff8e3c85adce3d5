/*
 * Unity property attribute that stores a config type, a table type and an optional field name,
 * which defaults to null.
 */
using System;
using UnityEngine;

public class UnityReferenceAttribute : PropertyAttribute
{
    public Type ConfigType;
    public Type TableType;
    public string TableField;

    public UnityReferenceAttribute(Type configType, Type tableType, string tableField = null)
    {
        ConfigType = configType;
        TableType = tableType;
        TableField = tableField;
    }
}
