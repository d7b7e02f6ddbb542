/*
 * Object and string extensions for JSON text, reflection-based copying and cloning, and null
 * tests. CopyTo copies same-named public properties of simple type between objects of related
 * types. CloneObject builds a new instance and copies or recursively clones its properties and
 * list items. Both use CanCopy to decide which values are taken as they are.
 */
using Newtonsoft.Json;
using System;
using System.Reflection;

namespace WELDEDEX.TeacherSpace.Common
{
    public static class ObjExtension
    {
        public static string ToJson(this object obj)
        {
            // Uses Newtonsoft.Json with its default settings.
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// 值拷贝到
        /// </summary>
        /// <param name="S"></param>
        /// <param name="T"></param>
        public static void CopyTo(this object S, object T)
        {
            if (S == null || T == null)
                return;
            Type Ts = S.GetType();
            Type Tt = T.GetType();
            // Nothing is copied unless one type is assignable from the other, such as the same
            // type or a base and a derived type, so the names matched below belong to a shared
            // hierarchy.
            if (!(Ts.IsAssignableFrom(Tt) || Tt.IsAssignableFrom(Ts)))/*父子关系的特殊处理*/
            {
                return;
            }
            PropertyInfo[] Propertys = T.GetType().GetProperties();
            foreach (PropertyInfo TPropery in Propertys)
            {
                // Fills only target properties that are readable, writable and of value, enum or
                // string type; other reference-typed properties keep their current value. For
                // example, copying a derived object into its base copies an int Id and a string
                // Name but not a List property.
                if (TPropery.CanRead && TPropery.CanWrite && CanCopy(TPropery.PropertyType))
                {
                    PropertyInfo[] Propertyt = S.GetType().GetProperties();
                    foreach (PropertyInfo SPropery in Propertyt)
                    {
                        if (TPropery.Name != SPropery.Name) continue;
                        // With no arguments, GetSetMethod and GetGetMethod return only public
                        // accessors, so a property with a non-public setter or getter is skipped.
                        MethodInfo setm = TPropery.GetSetMethod();
                        if (setm != null && SPropery.GetGetMethod() != null)
                            setm.Invoke(T, new object[] { SPropery.GetGetMethod().Invoke(S, null) });
                    }
                }
            }
        }

        private static bool CanCopy(Type t)
        {
            if (t.IsValueType || t.IsEnum || t.Equals(typeof(string)))
            {
                return true;
            }
            else return false;
        }

        /// <summary>
        /// 克隆对象，返回新的对象
        /// </summary>
        /// <param name="opSource"></param>
        /// <returns></returns>
        public static object CloneObject(this Object opSource)
        {
            //创建一个新的对象
            Type opTarget = opSource.GetType();
            // Needs a parameterless constructor on the source's type, or Activator throws; a null
            // opSource throws earlier, at GetType.
            object Result = Activator.CreateInstance(opTarget);
            //获取对象的属性集合
            PropertyInfo[] ArrayPropertyInfo = opTarget.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (PropertyInfo item in ArrayPropertyInfo)
            {
                //判断属性是否可写
                if (item.CanWrite && item.GetIndexParameters().Length == 0)
                {
                    //判断该属性是否为值类型或string类型，如果是则直接copy值
                    if (item.PropertyType.IsValueType || item.PropertyType.IsEnum || item.PropertyType.Equals(typeof(string)))
                    {
                        item.SetValue(Result, item.GetValue(opSource, null), null);
                    }
                    else
                    {
                        //不是的话则获取该对象
                        Object PropertyInfo = item.GetValue(opSource, null);
                        //如果不空则采用递归的方式赋值
                        if (PropertyInfo == null)
                        {
                            item.SetValue(Result, null, null);
                        }
                        else
                        {
                            // Reference-typed values other than string are cloned by recursion, so
                            // nested objects are copied in depth instead of shared by reference.
                            item.SetValue(Result, CloneObject(PropertyInfo), null);
                        }
                    }
                }
            }
            System.Collections.IList SourceList = opSource as System.Collections.IList;
            System.Collections.IList TargetList = Result as System.Collections.IList;
            // List items are copied after the properties, and a fixed-size list gets no items
            // added. Null, value and string elements are added as they are; other elements are
            // cloned.
            if (SourceList != null && TargetList != null && !TargetList.IsFixedSize)
            {
                foreach (object element in SourceList)
                    TargetList.Add(element == null || CanCopy(element.GetType()) ? element : CloneObject(element));
            }
            return Result;
        }

        public static bool IsNull(this object obj)
        {
            return obj == null;
        }

        public static bool IsNotNull(this object obj)
        {
            return !IsNull(obj);
        }

        /// <summary>
        /// As an extension method it can be called on a null string reference, as BookPlugIn does
        /// with url.
        /// </summary>
        public static bool IsNullOrEmpty(this string obj)
        {
            return string.IsNullOrEmpty(obj);
        }

        public static bool IsNotNullOrEmpty(this string obj)
        {
            return !string.IsNullOrEmpty(obj);
        }
    }
}
