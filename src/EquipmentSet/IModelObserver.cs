/*
 * OnChange gets the changed model, and T must derive from ObservableModelBase<T>.
 */
namespace EquipmentSet
{
	public interface IModelObserver<T> where T : ObservableModelBase<T>
	{
		void OnChange(T target);
	}
}
