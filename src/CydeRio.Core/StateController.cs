/*
 * Holds one current state and passes it its own step count, which restarts at 0 on each change
 * instead of using the step given to Execute.
 */
namespace CydeRio.Core{
	public class StateController : Controller
	{
		public IUpdateable state;
		
		public delegate void StateChanged(IUpdateable lastState);
		
		public event StateChanged onStateChange;
		
		protected int mStateStepTime;
		
		
		public override void Execute(int aStep)
		{
			state.Execute(mStateStepTime);
			mStateStepTime ++;
		}
		
		public virtual void ChangeState(IUpdateable aState)
		{
			if(state != null) state.Exit();
			// The event receives the incoming state, after the old one exits and before the new
			// one enters.
			if(onStateChange != null) onStateChange(aState);
			
			state = aState;
			if(state != null) state.Enter();

			mStateStepTime = 0;
		}
		
		public override void Exit()
		{
			if(state != null) state.Exit();
			base.Exit();
		}
	}
}
