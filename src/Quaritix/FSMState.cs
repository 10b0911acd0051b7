/*
 * Generic state contract whose enter, update and exit each receive the owner.
 */
namespace Quaritix
{
	public interface FSMState<T>
	{
		void enter(T owner);
		void update(T owner);
		void exit(T owner);
	}	
}
