using System;

namespace Boomlagoon.JSON
{
    /// <summary>
    ///  Represents the Types a JSON Value can have.
    /// </summary>
    public enum JSONValueType
    {
        /// <summary>
        /// String is the first member, so a default JSONValueType is String.
        /// </summary>
        String,
        Number,
        Object,
        Array,
        Boolean,
        Null
    }
}
