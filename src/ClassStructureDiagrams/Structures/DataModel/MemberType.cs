/*
 * Distinguishes the two kinds of class member: methods and fields.
 */
namespace ClassStructureDiagrams.Structures.DataModel
{
	public enum MemberType
	{
		Method,
		Field
	}
}
