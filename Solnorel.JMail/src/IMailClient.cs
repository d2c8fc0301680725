/*
 * A disposable mail client that exposes its inbox as a message collection.
 */
using System;

namespace Solnorel.JMail
{
	public interface IMailClient : IDisposable
	{
		MessageCollection Inbox { get; }
	}
}
