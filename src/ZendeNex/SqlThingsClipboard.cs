/*
 * Empty payload type for the clipboard record; Cb reads and writes it through a dictionary view.
 */
namespace ZendeNex {
	public class SqlThingsClipboard {

		public SqlThingsClipboard() {
		}
	}
}
