namespace BrinoLia.Security
{
	/// <summary>
	/// base interface for security resources.
	/// </summary>
	public interface IResource
	{
		// Return true if the i_other resource is a child
		// or identical to the resource referenced inby
		// this object.
		bool Matches(object i_other);
	}
}
