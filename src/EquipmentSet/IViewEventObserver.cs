/*
 * Receiver contract for view events, where Raise accepts any IViewEvent implementation.
 */
namespace EquipmentSet
{
	public interface IViewEventObserver
	{
		void Raise(IViewEvent ev);
	}
}
