// Stand-in for nstwcsLib, the fund's card library (a COM component): the card is a device. A card
// is a card image, <readers>/<reader>/card.xml (see SmartcardLibrary), that holds the four blocks
// as XML. Each block carries the digest of its contents and the card carries the digest of the
// four, so a block edited after the card was issued fails its check.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace nstwcsLib
{
	public interface DocReadService
	{
		void InitCard(string readerName, int mode);

		void ReleaseCard();

		ZKDocumentBlock ReadZKDocumentData();

		ZKFixedPersoBlock ReadZKFixedPersoData();

		ZKVariablePersoBlock ReadZKVariablePersoData();

		ZKVariableAdminBlock ReadZKVariableAdminData();

		void CheckCardOrigin();

		void VerifyZKDocumentData();

		void VerifyZKFixedPersoData();

		void VerifyZKVariablePersoData();

		void VerifyZKVariableAdminData();
	}

	public class DocReadServiceClass : DocReadService
	{
		private static readonly string[] blocks = { "Document", "FixedPerso", "VariablePerso", "VariableAdmin" };

		private string card;

		/// <summary>
		/// Binds the card in the reader; fails only when the reader holds no card.
		/// </summary>
		public void InitCard(string readerName, int mode)
		{
			string path = Path.Combine(Environment.GetEnvironmentVariable("SMARTCARD_READERS") ?? "readers", readerName, "card.xml");
			if (!File.Exists(path))
			{
				throw new COMException("Картица није у читачу " + readerName + ".");
			}
			card = path;
		}

		public void ReleaseCard()
		{
			card = null;
		}

		public ZKDocumentBlock ReadZKDocumentData()
		{
			return Read<ZKDocumentBlock>("Document");
		}

		public ZKFixedPersoBlock ReadZKFixedPersoData()
		{
			return Read<ZKFixedPersoBlock>("FixedPerso");
		}

		public ZKVariablePersoBlock ReadZKVariablePersoData()
		{
			return Read<ZKVariablePersoBlock>("VariablePerso");
		}

		public ZKVariableAdminBlock ReadZKVariableAdminData()
		{
			return Read<ZKVariableAdminBlock>("VariableAdmin");
		}

		public void CheckCardOrigin()
		{
			Check(Block(null), string.Concat(blocks.Select(name => (string)Block(name).Attribute("Digest"))));
		}

		public void VerifyZKDocumentData()
		{
			Verify("Document");
		}

		public void VerifyZKFixedPersoData()
		{
			Verify("FixedPerso");
		}

		public void VerifyZKVariablePersoData()
		{
			Verify("VariablePerso");
		}

		public void VerifyZKVariableAdminData()
		{
			Verify("VariableAdmin");
		}

		private void Verify(string name)
		{
			XElement block = Block(name);
			Check(block, string.Concat(block.Elements().Select(field => field.Name.LocalName + "=" + field.Value + "\n")));
		}

		private static void Check(XElement block, string contents)
		{
			string digest = BitConverter.ToString(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(contents))).Replace("-", "");
			if (digest != (string)block.Attribute("Digest"))
			{
				throw new COMException("Блок " + block.Name.LocalName + " није исправан.");
			}
		}

		private T Read<T>(string name)
		{
			try
			{
				return (T)new XmlSerializer(typeof(T), new XmlRootAttribute(name)).Deserialize(Block(name).CreateReader());
			}
			catch (InvalidOperationException ex)
			{
				throw new COMException("Блок " + name + " не може да се прочита.", ex);
			}
		}

		/// <summary>
		/// The card's root element for a null name, else the named block, read afresh from the card.
		/// </summary>
		private XElement Block(string name)
		{
			XElement block = null;
			try
			{
				block = XDocument.Load(card).Root;
			}
			catch (Exception ex)
			{
				throw new COMException("Картица не може да се прочита.", ex);
			}
			block = (name == null) ? block : block.Element(name);
			if (block == null)
			{
				throw new COMException("Картица нема блок " + name + ".");
			}
			return block;
		}
	}

	public class ZKDocumentBlock
	{
		public string CardID { get; set; }

		public DateTime DateOfIssue { get; set; }

		public DateTime DateOfExpiry { get; set; }

		public string PrintLanguage { get; set; }
	}

	public class ZKFixedPersoBlock
	{
		public string FirstName { get; set; }

		public string FirstNameLatin { get; set; }

		public string LastName { get; set; }

		public string LastNameLatin { get; set; }

		public DateTime DateOfBirth { get; set; }

		public string InsurantNumber { get; set; }
	}

	public class ZKVariablePersoBlock
	{
		public DateTime DateOfExpiry { get; set; }

		public bool DateOfExpirySpecified { get; set; }

		public int Permanent { get; set; }
	}

	/// <summary>
	/// An optional field X is on the card when its XSpecified flag is set (XmlSerializer sets it
	/// when the field is in the image).
	/// </summary>
	public class ZKVariableAdminBlock
	{
		public string ParentName { get; set; }

		public bool ParentNameSpecified { get; set; }

		public string ParentNameLatin { get; set; }

		public bool ParentNameLatinSpecified { get; set; }

		public int Gender { get; set; }

		public string IDNumber { get; set; }

		public string Street { get; set; }

		public string Number { get; set; }

		public string Entrance { get; set; }

		public bool EntranceSpecified { get; set; }

		public string Apartment { get; set; }

		public bool ApartmentSpecified { get; set; }

		public string PostNumber { get; set; }

		public bool PostNumberSpecified { get; set; }

		public string Place { get; set; }

		public string Municipality { get; set; }

		public string Country { get; set; }

		public string InsuranceBasisRZZO { get; set; }

		public string InsuranceBasisRZZOCode { get; set; }

		public DateTime InsuredFrom { get; set; }

		public string TaxpayerName { get; set; }

		public string TaxpayerResidence { get; set; }

		public string RZZOUserRegistrationNumber { get; set; }

		public string TaxpayerNumber { get; set; }

		public bool TaxpayerNumberSpecified { get; set; }

		public string TaxpayerIdNumber { get; set; }

		public string TaxpayerActivityCode { get; set; }

		public bool TaxpayerActivityCodeSpecified { get; set; }

		public bool CarrierFamilyMemberSpecified { get; set; }

		public string CarrierRelationship { get; set; }

		public bool CarrierRelationshipSpecified { get; set; }

		public string CarrierFirstName { get; set; }

		public bool CarrierFirstNameSpecified { get; set; }

		public string CarrierFirstNameLatin { get; set; }

		public bool CarrierFirstNameLatinSpecified { get; set; }

		public string CarrierLastName { get; set; }

		public bool CarrierLastNameSpecified { get; set; }

		public string CarrierLastNameLatin { get; set; }

		public bool CarrierLastNameLatinSpecified { get; set; }

		public string CarrierIdNumber { get; set; }

		public bool CarrierIdNumberSpecified { get; set; }

		public string CarrierInsurantNumber { get; set; }

		public bool CarrierInsurantNumberSpecified { get; set; }
	}
}
