/*
 * Holds the app's own translated texts: a resource container over AppResources, which uses the
 * platform ILocale found through the Xamarin.Forms DependencyService, and a CulturesManager built
 * lazily on that container. The static constructor creates the container and registers English,
 * Japanese and French, so the first touch of the class already fills the language list.
 * InitCultures then picks the starting language from that list, and adds the defaults again only
 * if the list was emptied.
 */
using System;
using Pritarix.AtomDownloader.Resources;
using System.Collections.Generic;
using Pritarix.Standard.Models.Cultures;
using Xamarin.Forms;

namespace Pritarix.AtomDownloader.Internal;

/// <summary>
/// This is my custom cultures plugin config file, I load my custom resource file in it.
/// </summary>
public static class AtomDownloaderCultures {
	private static CulturesManager _cultures; 

	private static ResourceContainer _resourceContainer;

	static AtomDownloaderCultures() {
		// The container must exist before AddDefaultCultures runs, because the Cultures getter
		// builds its manager from it.
		_resourceContainer = new ResourceContainer(DependencyService.Get<ILocale>(), typeof(AppResources), null);
		AddDefaultCultures();
	}

	/// <summary>
	/// Provide instead of the classes object (better integration with Android, iOS).
	/// </summary>
	/// <param name="key"></param>
	/// <param name="comment"></param>
	public static string Localize(string key, string comment = null) {
		return _resourceContainer?.Localize(key, comment);
	}

	/// <summary>
	/// Main culture object, use it to change culture in the app.
	/// </summary>
	public static CulturesManager Cultures {
		// Never returns null on read: if nothing is stored, it creates a manager on the current
		// container, and assigning null makes the next read build a fresh one.
		get => _cultures ??= new CulturesManager(_resourceContainer);
		set => _cultures = value;
	}

	/// <summary>
	/// Currently supported cultures, add new cultures in the add default cultures method or
	/// in you viewmodel's start up.
	/// </summary>
	public static List<Culture> SupportedCultures => Cultures?.OriginalCultureList;

	/// <summary>
	/// Default cultures that are supported (you need to provide a folder .../Resources/Localization/YOUR_CULTURE.po with
	/// GNU gettext binary content (compiled format). If file is missing, app will crash (unless you have en file,
	/// en is the default fall back culture in this app.)
	/// </summary>
	public static void AddDefaultCultures() {
		Cultures?.AddLanguage("en");
		Cultures?.AddLanguage("ja");
		Cultures?.AddLanguage("fr");
	}

	/// <summary>
	/// Initialize app cultures.
	/// </summary>
	/// <param name="cultureName"></param>
	public static string InitCultures(String cultureName) {
		// Adding the defaults only when the list is empty keeps en, ja and fr from being added
		// twice, since the static constructor already added them.
		if (SupportedCultures.Count <= 0) {
			AddDefaultCultures();
		}
		// Returns the result of InitSupportedLanguages for the requested name, chosen from the
		// list filled above.
		return Cultures?.InitSupportedLanguages(cultureName);
	}

}
