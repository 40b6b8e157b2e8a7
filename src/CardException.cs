/*
 * Exception type that carries only a message, passed to Exception.
 */
using System;

namespace CardReader
{
	public class CardException : Exception
	{
		public CardException(string message)
			: base(message)
		{
		}
	}
}
