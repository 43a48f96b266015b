/// <summary>
/// Called when the player accepts a confirm dialog.
/// </summary>
public delegate void AcceptedHandler();
