/*
 * Sorts objects of type T by one property named in a PropertyDescriptor, in a given
 * ListSortDirection, as an IComparer<T>. The property's value is read again by reflection on every
 * comparison.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Garretor.User.Entities
{
    /// <summary>
    /// 对象比较类
    /// </summary>
    /// <typeparam name="T">比较对象的类型</typeparam>
    public class ObjectPropertyCompare<T> : IComparer<T>
    {
        /// <summary>
        /// 描述对象属性的基类
        /// </summary>
        private PropertyDescriptor property;
       /// <summary>
       /// 排序方向
       /// </summary>
        private ListSortDirection direction;
        /// <summary>
        /// 对象属性类构造方法
        /// </summary>
        /// <param name="property">对象属性的基类</param>
        /// <param name="direction">排序方向</param>
        public ObjectPropertyCompare(PropertyDescriptor property, ListSortDirection direction)
        {
            this.property = property;
            this.direction = direction;
        }
        /// <summary>
        /// 比较两个对象的指定属性值
        /// </summary>
        /// <param name="x">左侧对象</param>
        /// <param name="y">右侧对象</param>
        /// <returns>比较结果</returns>
        public int Compare(T x, T y)
        {
            // The lookup uses the descriptor's name against each object's runtime type, so x and y
            // only need a public property with that name.
            object xValue = x.GetType().GetProperty(property.Name).GetValue(x, null);
            object yValue = y.GetType().GetProperty(property.Name).GetValue(y, null);

            int result;
            // A null x sorts first, giving 0 if y is also null; otherwise IComparable decides,
            // then Equals, then a null y sorts last, and finally the ToString text decides.
            if (xValue == null)
                result = yValue == null ? 0 : -1;
            else if (xValue is IComparable)
                result = ((IComparable)xValue).CompareTo(yValue);
            else if (xValue.Equals(yValue))
                result = 0;
            else if (yValue == null)
                result = 1;
            else
                result = xValue.ToString().CompareTo(yValue.ToString());
            // Descending negates the result: values 3 and 5 give a negative result, which is
            // flipped positive so 5 sorts first.
            if (direction == ListSortDirection.Ascending)
            {
                return result;
            }
            else
            {
                return result * -1;
            }
        }


        /// <summary>
        /// Equals and GetHashCode use T's own equality, not the compared property.
        /// </summary>
        public bool Equals(T xWord, T yWord)
        {
            return xWord.Equals(yWord);
        }

        public int GetHashCode(T obj)
        {
            return obj.GetHashCode();
        }
    }
}
