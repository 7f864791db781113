/*
 * Keeps an ordered list of updateables and passes each Execute step to them from first to last.
 */
using System.Collections;
using System.Collections.Generic;

namespace CydeRio.Core{
	public class StackController : Controller
	{
		// Callbacks
		public delegate void OnStackEdit(IUpdateable aStackItem);
		
		public static event OnStackEdit onAddedToStack;
		public static event OnStackEdit onRemovedFromStack;
		
		// Stack Management
		//------------------------------
		protected List<IUpdateable> mUpdateables;
		protected int mSteps;
		
		// Constructor
		//------------------------------
		public StackController ()
		{
			mUpdateables = new List<IUpdateable>();
		}

		public override void Execute(int aStep)
		{
			for (int i = 0; i < mUpdateables.Count; i ++ ){
				mUpdateables[i].Execute(aStep);
			}
		}

		public virtual void AddToStack(IUpdateable aUpdateable)
		{
			// A duplicate is not added twice, but onAddedToStack still fires; both events are
			// static, so handlers hear from every StackController.
			if(!mUpdateables.Contains(aUpdateable))
				mUpdateables.Add(aUpdateable);
			
			if(onAddedToStack != null) onAddedToStack(aUpdateable);
		}
		
		public virtual void RemoveFromStack(IUpdateable aUpdateable)
		{
			// Removing an item not in the list still raises onRemovedFromStack.
			mUpdateables.Remove(aUpdateable);
			if(onRemovedFromStack != null) onRemovedFromStack(aUpdateable);
		}
		
	}
}
