// Stand-in for Apple's Foundation: NSObject with handles and exported selectors, NSData over pinned bytes
// (equal by content), NSString, NSNumber, NSDictionary, NSAutoreleasePool and a notification centre.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using ObjCRuntime;

namespace Foundation
{
    /// <summary>Names the Objective-C selector a member answers to.</summary>
    [AttributeUsage( AttributeTargets.Property | AttributeTargets.Method )]
    public sealed class ExportAttribute : Attribute
    {
        public string Selector { get; }

        public ExportAttribute( string selector )
        {
            Selector = selector;
        }
    }

    public class NSObject : IDisposable
    {
        private static long _lastHandle;
        private static readonly ConcurrentDictionary< IntPtr , WeakReference< NSObject > > Objects = new ConcurrentDictionary< IntPtr , WeakReference< NSObject > >();
        private IntPtr _handle;

        /// <summary>A handle unique to this object, which Runtime.GetNSObject turns back into it.</summary>
        public IntPtr Handle
        {
            get
            {
                lock( Objects )
                {
                    if( _handle == IntPtr.Zero )
                    {
                        _handle = new IntPtr( Interlocked.Increment( ref _lastHandle ) );
                        Objects[ _handle ] = new WeakReference< NSObject >( this );
                    }
                    return _handle;
                }
            }
        }

        internal static NSObject Lookup( IntPtr handle ) =>
            Objects.TryGetValue( handle , out var reference ) && reference.TryGetTarget( out var target ) ? target : null;

        /// <summary>The public member that answers to the selector (the instance members of this object's class).</summary>
        internal virtual MemberInfo FindExport( Selector selector ) => FindExport( GetType() , BindingFlags.Instance , selector );

        internal static MemberInfo FindExport( Type type , BindingFlags flags , Selector selector ) =>
            type.GetMembers( flags | BindingFlags.Public | BindingFlags.FlattenHierarchy )
                .FirstOrDefault( m => ( m is PropertyInfo || m is MethodInfo method && method.GetParameters().Length == 0 )
                    && m.GetCustomAttribute< ExportAttribute >()?.Selector == selector.Name );

        public bool RespondsToSelector( Selector selector ) => FindExport( selector ) != null;

        public NSObject PerformSelector( Selector selector )
        {
            var target = this is Class ? null : this;
            switch( FindExport( selector ) )
            {
                case PropertyInfo property:
                    return property.GetValue( target ) as NSObject;
                case MethodInfo method:
                    return method.Invoke( target , null ) as NSObject;
                default:
                    throw new InvalidOperationException( $"unrecognized selector sent to instance: {selector.Name}" );
            }
        }

        public void Dispose( )
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }

        protected virtual void Dispose( bool disposing )
        {
        }
    }

    /// <summary>Bytes kept pinned, so Bytes points at real memory; two NSData are equal when their bytes are.</summary>
    public class NSData : NSObject
    {
        private readonly byte[] _content;
        private GCHandle _pin;

        internal NSData( byte[] content )
        {
            _content = content;
            _pin = GCHandle.Alloc( content , GCHandleType.Pinned );
        }

        ~NSData( )
        {
            Dispose( false );
        }

        internal byte[] Content => _content;

        public IntPtr Bytes => _pin.IsAllocated ? _pin.AddrOfPinnedObject() : IntPtr.Zero;

        public nuint Length => (nuint)_content.Length;

        public override bool Equals( object obj ) => obj is NSData other && _content.AsSpan().SequenceEqual( other._content );

        public override int GetHashCode( )
        {
            var hash = new HashCode();
            hash.AddBytes( _content );
            return hash.ToHashCode();
        }

        protected override void Dispose( bool disposing )
        {
            if( _pin.IsAllocated )
                _pin.Free();
        }
    }

    public class NSString : NSObject
    {
        private readonly string _value;

        public NSString( string str )
        {
            _value = str;
        }

        public override string ToString( ) => _value;

        public override bool Equals( object obj ) => obj is NSString other && other._value == _value;

        public override int GetHashCode( ) => _value.GetHashCode();
    }

    public class NSNumber : NSObject
    {
        private readonly bool _value;

        private NSNumber( bool value )
        {
            _value = value;
        }

        public static NSNumber FromBoolean( bool value ) => new NSNumber( value );

        public bool BoolValue => _value;
    }

    public class NSDictionary : NSObject
    {
        private readonly Dictionary< NSObject , NSObject > _pairs = new Dictionary< NSObject , NSObject >();

        /// <summary>A dictionary of objects[i] under keys[i]; strings become NSString.</summary>
        public static NSDictionary FromObjectsAndKeys( object[] objects , object[] keys )
        {
            if( objects.Length != keys.Length )
                throw new ArgumentException( "objects and keys arrays have different sizes" );

            var dictionary = new NSDictionary();
            for( int i = 0 ; i < keys.Length ; i++ )
                dictionary._pairs[ ToObject( keys[ i ] ) ] = ToObject( objects[ i ] );
            return dictionary;
        }

        private static NSObject ToObject( object value ) => value as NSObject ?? new NSString( (string)value );

        public nuint Count => (nuint)_pairs.Count;

        public NSObject this[ NSObject key ] => _pairs.TryGetValue( key , out var value ) ? value : null;
    }

    /// <summary>Autoreleased objects are the garbage collector's here: the pool only marks the scope.</summary>
    public class NSAutoreleasePool : NSObject
    {
    }

    public class NSNotification : NSObject
    {
        public string Name { get; }
        public NSObject Object { get; }

        internal NSNotification( string name , NSObject obj )
        {
            Name = name;
            Object = obj;
        }
    }

    public class NSNotificationCenter : NSObject
    {
        private readonly ConcurrentDictionary< NSObject , KeyValuePair< string , Action< NSNotification > > > _observers =
            new ConcurrentDictionary< NSObject , KeyValuePair< string , Action< NSNotification > > >();

        public static NSNotificationCenter DefaultCenter { get; } = new NSNotificationCenter();

        /// <summary>Registers handler for the notifications named aName; returns the observer token.</summary>
        public NSObject AddObserver( NSString aName , Action< NSNotification > notify )
        {
            var token = new NSObject();
            _observers[ token ] = new KeyValuePair< string , Action< NSNotification > >( aName.ToString() , notify );
            return token;
        }

        /// <summary>Calls the handler of each observer of the notifications named aName.</summary>
        public void PostNotificationName( string aName , NSObject anObject )
        {
            foreach( var observer in _observers.Values )
            {
                if( observer.Key == aName )
                    observer.Value( new NSNotification( aName , anObject ) );
            }
        }
    }
}
