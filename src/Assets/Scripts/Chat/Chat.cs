using System.Collections.Generic;
/// <summary>
/// Class of controll chat.
/// </summary>
public static class Chat {
	/// <summary>
	/// Messages for the render
	/// </summary>
    public static List<string> Messages = new List<string>();
	/// <summary>
	/// Create new chat message.
	/// </summary>
	/// <param name="Message">Text of the message.</param>
    public static void NewMessage(string Message) {
        Messages.Add(Message);
    }
}
