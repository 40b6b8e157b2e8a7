// Service reference to the fund's DOE web service (the date a card is validated to), written in
// the plainest form of a generated client, with only what the program calls.
using System.ServiceModel;

namespace CardReader.doews
{
	[ServiceContract(Namespace = "urn:doe", ConfigurationName = "doews.ServiceDOE")]
	public interface ServiceDOE
	{
		[OperationContract(Action = "urn:doe/GetDateOfExpiry", ReplyAction = "*")]
		[XmlSerializerFormat]
		string GetDateOfExpiry(string cardId, string lbo);
	}

	public class ServiceDOEClient : ClientBase<ServiceDOE>, ServiceDOE
	{
		public string GetDateOfExpiry(string cardId, string lbo)
		{
			return Channel.GetDateOfExpiry(cardId, lbo);
		}
	}
}
