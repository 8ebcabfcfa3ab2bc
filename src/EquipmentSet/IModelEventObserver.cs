/*
 * Receiver contract whose implementers take each ModelEvent passed to Raise and handle it.
 */
namespace EquipmentSet
{
	public interface IModelEventObserver
	{
		void Raise(ModelEvent ev);
	}
}
