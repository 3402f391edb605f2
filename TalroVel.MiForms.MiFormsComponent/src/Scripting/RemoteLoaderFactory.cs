/*
 * Factory created by reference across remoting to load a script assembly from a file and build the
 * named type through a public instance constructor with the given arguments. A creation failure is
 * logged and printed, and null is returned.
 */
using System;
using System.Reflection;

namespace TalroVel.MiForms.Scripting
{
	public class RemoteLoaderFactory: MarshalByRefObject
	{
    private const BindingFlags bfi   = BindingFlags.Instance | BindingFlags.Public | BindingFlags.CreateInstance;

		public RemoteLoaderFactory ()
		{
		}

		public  IRemoteInterface Create(string assemblyFile, string typeName, object[] constructArgs)
		{
			object o =null;
      try
      {
         // The type name match is case-sensitive (ignoreCase is false); Unwrap returns the object
         // held by the handle.
         o = Activator.CreateInstanceFrom(assemblyFile,typeName,false,bfi,null,constructArgs, null, null, null).Unwrap();
      }
      catch( Exception anException )
      {
         Globals.LogException( anException );
         Console.WriteLine( "Error creating instance: " + anException.Message );
      }
		// The cast is outside the try block, so a type that does not implement IRemoteInterface
		// throws here instead of being logged.
		return (IRemoteInterface)o;
		}
	}
}
