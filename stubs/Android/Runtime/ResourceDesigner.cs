// Stand-in for the Android platform's resource bridge: the assembly attribute that names an app's
// generated Resource class (Xamarin's ResourceDesignerAttribute) and the framework ids in
// Android.Resource that the app uses.
using System;

namespace Android.Runtime
{
    /// <summary>Names the generated Resource class; the stand-in finds ids, layouts and values through it.</summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) { FullName = fullName; }
        public string FullName { get; }
        public bool IsApplication { get; set; }
    }
}

namespace Android
{
    /// <summary>The framework's own resource ids.</summary>
    public sealed class Resource
    {
        public sealed class Id
        {
            /// <summary>The action bar's home (up) button.</summary>
            public const int Home = 16908332;
            /// <summary>The list view that a ListFragment creates.</summary>
            public const int List = 16908298;
        }
    }
}
