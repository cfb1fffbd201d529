/*
 * An exception type with only a parameterless constructor, so it carries the base default message.
 */
using System;

internal class ServerException : Exception
{
	public ServerException()
	{
	}
}
