/*
 * Read-only application details: title, version, build number and language.
 */
using System;

namespace evlaLio.Common
{
	public interface IAppInfo
	{
		string Title { get; }
		Version Version { get; }
		int BuildNumber { get; }
		string LanguageCode { get; }
	}
}
