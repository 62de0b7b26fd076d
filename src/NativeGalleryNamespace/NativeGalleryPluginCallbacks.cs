/*
 * Android Java proxies through which native code reports a picked media path or a permission
 * result to a C# thread waiting on a shared lock object. Each callback stores its value, then
 * pulses the lock. The waiting thread holds the lock, waits on it, and reads Path or Result once
 * it is woken. The iOS class holds no state.
 */
using UnityEngine;
using System.Threading;

namespace NativeGalleryNamespace
{
	public class NGMediaReceiveCallbackAndroid : AndroidJavaProxy
	{
		private object threadLock;

		public string Path { get; private set; }

		public NGMediaReceiveCallbackAndroid( object threadLock ) : base( "com.yasirkula.unity.NativeGalleryMediaReceiver" )
		{
			// Path stays empty until OnMediaReceived runs.
			Path = string.Empty;
			this.threadLock = threadLock;
		}

		public void OnMediaReceived( string path )
		{
			// The value is stored before the pulse, so the woken thread reads the new path.
			// Monitor.Pulse must be called while holding the lock, which is why the pulse sits
			// inside the lock block.
			Path = path;

			lock( threadLock )
			{
				Monitor.Pulse( threadLock );
			}
		}
	}
	
	public class NGMediaReceiveCallbackiOS
	{
		public NGMediaReceiveCallbackiOS()
		{
		}
    }

	public class NGPermissionCallbackAndroid : AndroidJavaProxy
	{
		private object threadLock;

		public int Result { get; private set; }

		public NGPermissionCallbackAndroid( object threadLock ) : base( "com.yasirkula.unity.NativeGalleryPermissionReceiver" )
		{
			// A value of -1 remains if OnPermissionResult is never called.
			Result = -1;
			this.threadLock = threadLock;
		}

		public void OnPermissionResult( int result )
		{
			Result = result;

			lock( threadLock )
			{
				Monitor.Pulse( threadLock );
			}
		}
	}
}
