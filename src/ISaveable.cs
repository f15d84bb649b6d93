/// <summary>
/// Contract for capturing state as an object and later restoring it from one.
/// </summary>
public interface ISaveable
{
	object CaptureState();

	void RestoreState(object state);
}
