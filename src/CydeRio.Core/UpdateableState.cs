/*
 * A state type that adds nothing to Updateable's empty hooks.
 */
namespace CydeRio.Core
{
	public class UpdateableState : Updateable
	{	
		public UpdateableState ()
		{
		}		
	}
}
