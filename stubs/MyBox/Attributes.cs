// Stand-in for MyBox's inspector attributes (MyBox is not available here); they only mark code.
using System;
using UnityEngine;

namespace MyBox
{
    public enum ButtonMethodDrawOrder
    {
        BeforeInspector,
        AfterInspector
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ButtonMethodAttribute : PropertyAttribute
    {
        /// <summary>
        /// The draw order is ignored here, whereas MyBox keeps it to place the button above or
        /// below the inspector.
        /// </summary>
        public ButtonMethodAttribute(ButtonMethodDrawOrder drawOrder = ButtonMethodDrawOrder.AfterInspector)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ConditionalFieldAttribute : PropertyAttribute
    {
        public ConditionalFieldAttribute(string fieldToCheck, bool inverse = false, params object[] compareValues)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class FoldoutAttribute : PropertyAttribute
    {
        public FoldoutAttribute(string name, bool foldEverything = false)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class MustBeAssignedAttribute : PropertyAttribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class PositiveValueOnlyAttribute : PropertyAttribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SearchableEnumAttribute : PropertyAttribute
    {
    }
}
