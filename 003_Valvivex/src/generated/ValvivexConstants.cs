using System;
using JsonFx.Json;

namespace valvivex {
    public class ValvivexConstants
    {
        public static readonly System.DateTime Epoch = new System.DateTime(1970, 1, 1);
    }
}
