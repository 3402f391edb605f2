// Stand-in for the digital-pen SDK's Anoto.Notification interop: the interface its notification service calls.
namespace Anoto.Notification
{
	public interface IDataReceiver
	{
		void Notify(string cat, object data);
		string Category { get; }
	}
}
