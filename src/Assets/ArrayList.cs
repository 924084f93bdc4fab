/*
 * Declares an empty generic class with no members or behavior.
 */
namespace Assets
{
	class ArrayList<T>
	{
	}
}
