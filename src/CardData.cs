using nstwcsLib;

namespace CardReader
{
	/// <summary>
	/// The four blocks read from the card.
	/// </summary>
	public struct CardData
	{
		public ZKDocumentBlock documentBlock;

		public ZKFixedPersoBlock personBlock;

		public ZKVariablePersoBlock vpersoBlock;

		public ZKVariableAdminBlock vadminBlock;
	}
}
