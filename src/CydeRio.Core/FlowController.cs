/*
 * Runs flows as a list whose newest entry sits on top. Adding links the flow back to this
 * controller, records it, raises onFlowAdded and then calls Enter; removing calls Exit before
 * dropping it and raising onFlowRemoved. Execute hands each step to every flow from newest to
 * oldest.
 */
using System.Collections.Generic;

namespace CydeRio.Core
{
public class Controller : IUpdateable
	{

		public Controller ()
		{
		}

		public virtual void Enter(){}
		public virtual void Execute(int aStep){}
		public virtual void Exit(){}
	}
	public class FlowController : Controller
	{

		// Callbacks
		public delegate void OnFlow(UpdateableFlow action);
		public event OnFlow onFlowAdded;
		public event OnFlow onFlowRemoved;

		// Flow Management
		//------------------------------
		protected List<UpdateableFlow> mFlows;
		public List<UpdateableFlow> actions{
			get{
				return mFlows;
			}
		}
		protected List<UpdateableFlow> mFlowsToRemove;
		
		// Constructor
		//------------------------------
		public FlowController ()
		{
			mFlows = new List<UpdateableFlow>();
			mFlowsToRemove = new List<UpdateableFlow>();
		}
		public virtual UpdateableFlow AddFlow(UpdateableFlow aAction)
		{
			return AddFlow(aAction, false);
		}
		public virtual UpdateableFlow AddFlow(UpdateableFlow aAction, bool aRemoveCopies)
		{
			// Each existing flow decides, newest first, whether the incoming one copies it;
			// looping backwards keeps indexes valid as matches are removed.
			if(aRemoveCopies){
				for (int i = mFlows.Count - 1; i >= 0; i -- ){
					UpdateableFlow flow = mFlows[i];
					if(flow.RemoveFlowCopies(aAction)){
						RemoveFlow(flow);
					}
				}
			}
			
			// The back-reference is set before Enter, so a flow can already remove itself from
			// there.
			aAction.mController = this;
			mFlows.Add(aAction);
			if(onFlowAdded != null) onFlowAdded(aAction);
			aAction.Enter();
			return aAction;
		}
		
		public virtual void RemoveFlow(UpdateableFlow aAction)
		{
			aAction.Exit();
			mFlows.Remove(aAction);
			if(onFlowRemoved != null) onFlowRemoved(aAction);
		}
		public virtual void RemoveAllFlows()
		{
			for (int i = mFlows.Count - 1; i >= 0; i -- ){
				UpdateableFlow flow = mFlows[i];
				RemoveFlow(flow);
			}
			mFlows = new List<UpdateableFlow>();
		}
		
		public virtual void RemoveTopFlow()
		{
			if(mFlows.Count <= 0) return;
			
			// Removes the newest flow; an empty list makes this a no-op.
			RemoveFlow(mFlows[mFlows.Count - 1]);
		}
		
		public override void Execute(int aStep)
		{
			int length  = mFlows.Count - 1;
			if(length == -1) return;
			// run all operations backwards for safe dynamic removal
			for (int i = length; i >= 0; i -- ){
				UpdateableFlow flow = mFlows[i];
				
				flow.Execute(aStep);
			}
		}
	}
}
