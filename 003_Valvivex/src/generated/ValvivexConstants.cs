using System;
using JsonFx.Json;

namespace valvivex {
    public class ValvivexConstants
    {
        /// <summary>
        /// Unix epoch start; it is built without a DateTimeKind, so its Kind is Unspecified rather
        /// than Utc.
        /// </summary>
        public static readonly System.DateTime Epoch = new System.DateTime(1970, 1, 1);
        // Unknown must be at tag zero: subclasses that a reader doesn't know come back as the Unknown type.
        public const int ReservedBaseClassTagUnknown = 0;
        public const int ReservedBaseClassTagDefault = 1;
        // Field numbers of a polymorphic container: the subclass id, then the subclass's own fields.
        public const int ReservedFieldNumberPolymorphicId = 1000;
        public const int ReservedFieldNumberPolymorphicContent = 1001;
    }
}
