/*
 * Gathers the culture managers of the app and of two libraries into one CulturesAssembliesManager,
 * so that a single ChangeCulture call switches the language of every registered set of texts. The
 * static constructor builds the manager and registers all three before any member is used.
 * Localize looks only in the app's own texts, through AtomDownloaderCultures.
 */
using System;
using Pritarix.Standard.Models.Cultures;
using Pritarix.XF.Internal;

namespace Pritarix.AtomDownloader.Internal;

/// <summary>
/// My shared configs.
/// </summary>
public static class AtomDownloaderAndLibrariesCultures {
	public static CulturesAssembliesManager CulturesAssembliesManager { get; set; }

	static AtomDownloaderAndLibrariesCultures() {
		CulturesAssembliesManager = new CulturesAssembliesManager();
		AddLibrariesCultures();
	}

	/// <summary>
	/// Add the wanted cultures (needed so we have access to the translated strings).
	/// </summary>
	private static void AddLibrariesCultures() {
		// Reading each Cultures property runs that class's static constructor first, which builds
		// its resource container and adds en, ja and fr.
		CulturesAssembliesManager.AddCulturesManager(AtomDownloaderCultures.Cultures);
		CulturesAssembliesManager.AddCulturesManager(PritarixLibraryCultures.Cultures);
		CulturesAssembliesManager.AddCulturesManager(PritarixAtomsLibraryCultures.Cultures);
	}

	/// <summary>
	/// Helper function to make the Localize call easier in the application.
	/// </summary>
	/// <param name="key"></param>
	/// <param name="comment"></param>
	/// <returns></returns>
	public static string Localize(string key, string comment = null) {
		return AtomDownloaderCultures.Localize(key, comment);
	}

	/// <summary>
	/// Helper function to make the ChangeCulture call easier.
	/// </summary>
	public static void ChangeCulture(String cultureName) {
		// CulturesOperation.INTERSECT keeps the cultures that every manager registered above lists,
		// and sends the change to each of them, not only the app's own.
		CulturesAssembliesManager.ChangeCulture(cultureName, CulturesAssembliesManager.CulturesOperation.INTERSECT);
	}

}
