/*
 * Lets JsonFx read and write Unity's Vector2, Vector3 and Vector4 as JSON objects with one member
 * per component, named x, y, z and w. CanConvert limits the converter to these three types. Both
 * directions branch on the exact type and throw NotImplementedException for anything else.
 */
using JsonFx.Json;
using UnityEngine;

using System;
using System.Collections.Generic;


public class VectorConverter : JsonConverter  {

    public override bool CanConvert(Type type) {
        return type == typeof(Vector2)
                || type == typeof(Vector3)
                || type == typeof(Vector4);
    }
    /// <summary>
    /// Each required component is looked up by name and passed through CastFloat. A missing key
    /// throws KeyNotFoundException, while extra keys are ignored, so an object with x, y and z read
    /// as a Vector2 keeps only x and y.
    /// </summary>
    public override object ReadJson (Type type, Dictionary<string,object> values)
    {
        if (type == typeof(Vector2)) 
        {
            return new Vector2
            {
                x = CastFloat(values["x"]),
                y = CastFloat(values["y"])
            };
        }
        if (type == typeof(Vector3)) 
        {
            return new Vector3
            {
                x = CastFloat(values["x"]),
                y = CastFloat(values["y"]),
                z = CastFloat(values["z"])
            };
        }
        if (type == typeof(Vector4)) 
        {
            return new Vector4
            {
                x = CastFloat(values["x"]),
                y = CastFloat(values["y"]),
                z = CastFloat(values["z"]),
                w = CastFloat(values["w"])
            };
        }
        throw new NotImplementedException("Can only read Vector2,3,4. Not objects of type "+type);
    }

    /// <summary>
    /// The value must match the given type, since it is unboxed to that vector type; Vector3(1, 2,
    /// 3) becomes {"x": 1, "y": 2, "z": 3}.
    /// </summary>
    public override Dictionary<string, object> WriteJson(Type type, object value)
    {
        if (type == typeof(Vector2)) 
        {
            Vector2 vector = (Vector2)value;
            return new Dictionary<string, object>
            {
                {"x", vector.x },
                {"y", vector.y }
            };
        }
        if (type == typeof(Vector3)) 
        {
            Vector3 vector = (Vector3)value;
            return new Dictionary<string, object>
            {
                {"x", vector.x },
                {"y", vector.y },
                {"z", vector.z }
            };
        }
        if (type == typeof(Vector4)) 
        {
            Vector4 vector = (Vector4)value;
            return new Dictionary<string, object>
            {
                {"x", vector.x },
                {"y", vector.y },
                {"z", vector.z },
                {"w", vector.w }
            };
        }
        throw new NotImplementedException("Can only write Vector2,3,4. Not objects of type "+type);
    }
}
