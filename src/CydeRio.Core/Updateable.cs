/*
 * Gives empty Enter/Execute/Exit hooks, plus a flow variant holding its FlowController whose
 * RemoveFlowCopies returns false unless overridden, so AddFlow removes nothing by default.
 */
namespace CydeRio.Core
{
	public class Updateable : IUpdateable
	{
		public Updateable ()
		{
		}
		
		public virtual void Enter() {}
		public virtual void Execute(int aStep) {}
		public virtual void Exit() {}
		
	}
	public class UpdateableFlow : Updateable
	{
		public FlowController mController;
		protected virtual void RemoveFlowFromController()
		{
			mController.RemoveFlow(this);
		}
		public virtual bool RemoveFlowCopies(UpdateableFlow aFlow)
		{
			return false;
		}
	}
}
