/*
 * Carries only a message and adds nothing to the base Exception.
 */
namespace MailChecker.Core.Skins;

public sealed class SkinException : Exception
{
	public SkinException(string message) : base(message)
	{
	}
}
