// Stand-in for Apple's ObjCRuntime (Xamarin's Objective-C bridge): selectors, class objects found by type,
// and handles turned back into their objects. A class object answers the selectors its type's static
// members export.
using System;
using System.Collections.Concurrent;
using System.Reflection;
using Foundation;

namespace ObjCRuntime
{
    public class Selector
    {
        public string Name { get; }

        public Selector( string name )
        {
            Name = name;
        }
    }

    public class Class : NSObject
    {
        private static readonly ConcurrentDictionary< Type , Class > Classes = new ConcurrentDictionary< Type , Class >();
        private readonly Type _type;

        private Class( Type type )
        {
            _type = type;
        }

        /// <summary>The handle of the class object of an NSObject type (IntPtr.Zero for other types).</summary>
        public static IntPtr GetHandle( Type type ) =>
            typeof( NSObject ).IsAssignableFrom( type ) ? Classes.GetOrAdd( type , t => new Class( t ) ).Handle : IntPtr.Zero;

        internal override MemberInfo FindExport( Selector selector ) => FindExport( _type , BindingFlags.Static , selector );
    }

    public static class Runtime
    {
        public static NSObject GetNSObject( IntPtr ptr ) => NSObject.Lookup( ptr );
    }
}
