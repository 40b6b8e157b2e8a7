// Service reference to the fund's KZO web service (current insurance data for a card), written
// in the plainest form of a generated client, with only what the program calls.
using System.ServiceModel;
using System.Xml.Serialization;

namespace CardReader.kzows
{
	/// <summary>
	/// ConfigurationName is the key under which the client's endpoint is looked up in the
	/// application configuration.
	/// </summary>
	[ServiceContract(Namespace = "urn:kzo", ConfigurationName = "kzows.Kzo")]
	public interface Kzo
	{
		/// <summary>
		/// XmlSerializerFormat makes XmlSerializer handle the request and the reply, so
		/// insuranceResult's public fields map to reply elements by name; ReplyAction "*" accepts
		/// any reply action.
		/// </summary>
		[OperationContract(Action = "urn:kzo/GetInsuranceData", ReplyAction = "*")]
		[XmlSerializerFormat]
		insuranceResult GetInsuranceData(string cardId);
	}

	/// <summary>
	/// Each public field is one element of the reply in urn:kzo, and every value arrives as a
	/// string, dates included; an element missing from the reply leaves its field null.
	/// </summary>
	[XmlType(Namespace = "urn:kzo")]
	public class insuranceResult
	{
		public string ime;
		public string imeLatin;
		public string imeJednogRoditelja;
		public string imeJednogRoditeljaLatin;
		public string prezime;
		public string prezimeLatin;
		public string lbo;
		public string jmbg;
		public string datumRodjenja;
		public string pol;
		public string jezik;
		public string drzava;
		public string opstina;
		public string mesto;
		public string ptt;
		public string ulica;
		public string broj;
		public string ulaz;
		public string stan;
		public string datumVazenjaKartice;
		public string overenaDo;
		public string trajno;
		public string datumIzdavanjaKartice;
		public string osnovOsiguranja;
		public string osnovOznaka;
		public string datumPocetkaOsiguranja;
		public string naziv;
		public string sediste;
		public string registarskiBroj;
		public string pib_jmbg;
		public string delatnostOznaka;
		public string clanPorodice;
		public string srodstvo;
		public string imeNosioca;
		public string imeNosiocaLatin;
		public string prezimeNosioca;
		public string prezimeNosiocaLatin;
		public string lboNosioca;
		public string jmbgNosioca;
		public string status;
	}

	public class KzoClient : ClientBase<Kzo>, Kzo
	{
		/// <summary>
		/// The call goes through the WCF channel that ClientBase opens from the configured
		/// endpoint, so a communication failure surfaces as an exception from this call.
		/// </summary>
		public insuranceResult GetInsuranceData(string cardId)
		{
			return Channel.GetInsuranceData(cardId);
		}
	}
}
