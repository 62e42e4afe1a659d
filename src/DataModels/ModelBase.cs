/*
 * Gives every derived data model its starting values. The constructor reflects over the runtime
 * type's public instance fields and writes a DefaultValue constant into each field of type
 * DateTime, decimal, byte, int or short.
 */
using System;
using System.Reflection;
using eroStandComm;

namespace DataModels
{
    /// <summary>
    /// 模型基类：新建的模型中，日期、数值字段取 DefaultValue 的"无值"标记
    /// </summary>
    public abstract class ModelBase
    {
        /// <summary>
        /// C# runs a derived class's field initializers before this base constructor, so those
        /// values would be overwritten here; a subclass that wants another starting value must
        /// assign it in its own constructor body.
        /// </summary>
        protected ModelBase()
        {
            // GetType() yields the runtime subclass, so fields declared in derived classes are
            // covered; properties and non-public fields are skipped, and the reflection repeats
            // for every new instance.
            foreach (FieldInfo f in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                // Types are matched exactly, so DateTime? fields stay null, and bool, string and
                // any other types keep their language defaults.
                if (f.FieldType == typeof(DateTime)) f.SetValue(this, DefaultValue.DefaultValueForNullDate);
                else if (f.FieldType == typeof(decimal)) f.SetValue(this, DefaultValue.DefaultValueForDecimal);
                else if (f.FieldType == typeof(byte)) f.SetValue(this, DefaultValue.DefaultValueForByte);
                else if (f.FieldType == typeof(int)) f.SetValue(this, DefaultValue.DefaultValueForInt);
                else if (f.FieldType == typeof(short)) f.SetValue(this, DefaultValue.DefaultValueForInt16);
            }
        }
    }
}
