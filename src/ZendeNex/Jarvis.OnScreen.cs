namespace ZendeNex.Jarvis {
	/// <summary>
	/// What SqlThingData.OnScreen puts into a thing.
	/// </summary>
	public sealed class OnScreen {
	}
}
