using XNode;

/// Node that lets us randomly switch states based on chance
public class Randomly : AITransition {

	/// Out state when probability is not met
	[Output(backingValue = ShowBackingValue.Never)] public TransitionData elseOut;

	/// A switch between two type of reroll behavior
	public RandomlyMode mode = RandomlyMode.OnEvaluation;

	/// How long to wait before rolling new random number if <see cref="RandomlyMode.PeriodicReroll"/> is active
	public float rerollPeriod = 0; 

	/// Probability between 0 and 1 that the output will be taken
	public float chance = 0.5f;

	/// <summary>
	/// Time of the last reroll; ClearState resets it to before any time, so the first evaluation
	/// always rolls.
	/// </summary>
	float lastEvalTime = float.NegativeInfinity;
	float storedRandomValue;

	//Get random value from selected mode
	float RandomValue()
	{
		switch(mode)
		{
			case RandomlyMode.PeriodicReroll:
				float t = UnityEngine.Time.timeSinceLevelLoad;
				// Rerolls only once more than rerollPeriod seconds have passed; with a period of 0
				// it rerolls on every evaluation with a later timestamp.
				if(t - lastEvalTime > rerollPeriod)
				{
					storedRandomValue = UnityEngine.Random.value;
					lastEvalTime = t;
				}
				return storedRandomValue;
			// Any unknown mode falls back to a fresh roll each time.
			default:
			case RandomlyMode.OnEvaluation:
				return UnityEngine.Random.value;
		}
	}

	//Two Output state, be random whether we take one another
	public override AIState Evaluate(TransitionData data) 
	{
		output = data;
		// Random.value lies in [0,1], so chance 0 never takes output and chance 1 nearly always
		// does.
		if(RandomValue() < chance) return Traverse("output");
		return Traverse("elseOut");
	}

	public override void ClearState()
	{
		lastEvalTime = float.NegativeInfinity;
	}

	public enum RandomlyMode : int {
		OnEvaluation,
		PeriodicReroll
	}
}
