// Stand-in for SmartcardLibrary, the PC/SC reader monitor: the reader is a device. The readers
// are the sub-folders of the folder that SMARTCARD_READERS names (default: readers/); a card is in
// a reader while its sub-folder holds card.xml. The readers are watched from a background thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace SmartcardLibrary
{
	public enum SmartcardState
	{
		kCardInserted,
		kCardRemoved
	}

	public delegate void SmartcardStateChangedHandler(SmartcardState state, string readerName);

	public class SmartcardManager
	{
		private static readonly SmartcardManager manager = new SmartcardManager();

		private volatile int context;

		public event SmartcardStateChangedHandler Changed;

		private SmartcardManager()
		{
			resetSContext();
		}

		public static SmartcardManager GetManager()
		{
			return manager;
		}

		/// <summary>
		/// Starts the watch afresh. The cards that are in the readers now are taken as known, so
		/// only later changes are raised.
		/// </summary>
		public void resetSContext()
		{
			HashSet<string> known = Cards();
			int watch = ++context;
			Thread thread = new Thread(() => Watch(watch, known));
			thread.IsBackground = true;
			thread.Start();
		}

		/// <summary>
		/// Raises the changes until the context is reset; a handler may take long, so the context
		/// is checked before each change.
		/// </summary>
		private void Watch(int watch, HashSet<string> known)
		{
			while (watch == context)
			{
				Thread.Sleep(200);
				HashSet<string> cards = Cards();
				foreach (string reader in cards.Except(known).TakeWhile(reader => watch == context))
				{
					Changed?.Invoke(SmartcardState.kCardInserted, reader);
				}
				foreach (string reader in known.Except(cards).TakeWhile(reader => watch == context))
				{
					Changed?.Invoke(SmartcardState.kCardRemoved, reader);
				}
				known = cards;
			}
		}

		private static HashSet<string> Cards()
		{
			string readers = Environment.GetEnvironmentVariable("SMARTCARD_READERS") ?? "readers";
			if (!Directory.Exists(readers))
			{
				return new HashSet<string>();
			}
			return new HashSet<string>(from reader in Directory.GetDirectories(readers)
				where File.Exists(Path.Combine(reader, "card.xml"))
				select Path.GetFileName(reader));
		}
	}
}
