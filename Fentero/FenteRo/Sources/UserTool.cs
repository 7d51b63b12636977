/*
 * Shows a fixed greeting in a message box when ShowMessage is called.
 */
using System.Windows.Forms;

public class User
{
	public void ShowMessage()
	{
		MessageBox.Show("Hello from the user tool");
	}
}
