using System;
using System.Collections.Generic;

namespace IXVEVO.Vision.HW.Devices
{
    /// <summary>
    /// One named property of a device, a single value or an array of values
    /// </summary>
    public class PropertyItem
    {
        /// <summary>
        /// The name of the property; an array property's name ends in []
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// The type of the value
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// The CIM type of the value
        /// </summary>
        public string CIMType { get; set; }
        /// <summary>
        /// True when the property holds an array
        /// </summary>
        public bool IsArray { get; set; }
        /// <summary>
        /// The value as text; "NULL" for no value
        /// </summary>
        public string Value { get; set; }
        /// <summary>
        /// The values of an array property
        /// </summary>
        public string[] ValueArray { get; set; }
    }

    /// <summary>
    /// The properties of one device or CIM instance
    /// </summary>
    public class ItemProperties : List<PropertyItem>
    {
        /// <summary>
        /// The class of the device
        /// </summary>
        public string ClassName { get; set; }

        /// <summary>
        /// Finds a property by its name, ignoring case
        /// </summary>
        /// <param name="inComingName">the name of the property</param>
        /// <returns>the property, or null when there is none</returns>
        public PropertyItem GetItemByName(string inComingName)
        {
            PropertyItem returnValue = null;
            foreach (PropertyItem tmpItem in this)
            {
                if (returnValue == null && string.Equals(tmpItem.Name, inComingName, StringComparison.OrdinalIgnoreCase))
                {
                    returnValue = tmpItem;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Gets the value of a property by its name
        /// </summary>
        /// <param name="inComingName">the name of the property</param>
        /// <returns>the value, or string.Empty when there is no such property</returns>
        public string GetValueByName(string inComingName)
        {
            PropertyItem tmpItem = GetItemByName(inComingName);
            if (tmpItem == null)
            {
                return string.Empty;
            }
            return tmpItem.Value;
        }

        /// <summary>
        /// Sets the named property to the incoming one, adding it when there is none
        /// </summary>
        /// <param name="inComingName">the name of the property</param>
        /// <param name="inComing">the property holding the new value</param>
        public void SetPropertyValueByName(string inComingName, PropertyItem inComing)
        {
            int foundIndex = IndexOf(GetItemByName(inComingName));
            if (foundIndex == -1)
            {
                Add(inComing);
            }
            else
            {
                this[foundIndex] = inComing;
            }
        }
    }
}
