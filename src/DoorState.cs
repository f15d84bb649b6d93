/// <summary>
/// Door states, covering resting states and in-between states for closing, opening and picking.
/// </summary>
public enum DoorState
{
	unlocked,
	locked,
	open,
	smashed,
	midClose,
	midOpen,
	midPick
}
