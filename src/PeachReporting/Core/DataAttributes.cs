/*
 * Marker attributes placed on report data properties, which ReportDataContainer.GetProperties
 * reads to decide how each property is offered as a field.
 */
using System;

namespace PeachReporting.Core
{
    // Attributes

    public class DropdownAttribute : Attribute
    {
        /// <summary>
        /// Stays false unless the bool constructor is used.
        /// </summary>
        public bool multi { get; set; } = false;
        public DropdownAttribute() { }
        public DropdownAttribute(bool _multi) { multi = _multi; }
    }

    public class FilterableAttribute : Attribute
    {
        public FilterableAttribute() { }
    }

    public class OrderableAttribute : Attribute
    {
        public OrderableType Type { get; set; }
        public string Target { get; set; }

        /// <summary>
        /// Each constructor sets only one of Type or Target, leaving the other at its default.
        /// </summary>
        public OrderableAttribute(OrderableType type)
        {
            Type = type;
        }

        public OrderableAttribute(string _target)
        {
            Target = _target;
        }
    }

    public class AsyncDataCallbackAttribute : Attribute
    {
        public string TargetProperty { get; set; }
        /// <summary>
        /// With this constructor, TargetProperty stays null.
        /// </summary>
        public AsyncDataCallbackAttribute() { }
        public AsyncDataCallbackAttribute(string targetProperty)
        {
            TargetProperty = targetProperty;
        }
    }
}
