/*
 * Binds one resource file, identified either by its generated type or by a base name and assembly,
 * to a selected culture, and looks up strings in it. Setting UserSelectedCulture passes the
 * culture to the static ILocale, which every container shares. It also sets the resource type's
 * static Culture property by reflection. Localize builds a ResourceManager from ResourceId and
 * Assembly on each call and returns the key when no string is found.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace Pritarix.Standard.Models.Cultures
{
	public class ResourceContainer
	{
		private string _resourceId;
		private Assembly _assembly;
		private CultureInfo _userSelectedCulture;
        private Type _resourceFileType;

		private Action<CultureInfo> _setCulture;
        /// <summary>
        /// This is static and every constructor overwrites it, so the most recently built container
        /// decides the locale and the default culture for all containers.
        /// </summary>
        private static ILocale _locale;

		public static ILocale Locale
		{
			get
			{
				return _locale;
			}
			set
			{
				_locale = value;
			}
		}

        public ResourceContainer(ILocale locale)
        {
            Locale = locale;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceContainer"/> class. All params must identify resource file components
        /// </summary>
        /// <param name="locale">Locale.</param>
        /// <param name="resourceFileType">Resource file type.</param>
        /// <param name="userSelectedCulture">User selected culture.</param>
        public ResourceContainer(ILocale locale, Type resourceFileType, CultureInfo userSelectedCulture = null)
		{
			Locale = locale;
            ResourceFileType = resourceFileType;
			// The type's full name serves as the ResourceManager base name, and the type's
			// assembly is where the resources are looked up.
			ResourceId = ResourceFileType.ToString();
			Assembly = resourceFileType.GetTypeInfo().Assembly;
			// When no culture is given, the field stays null and UserSelectedCulture reads the
			// Locale's current culture instead. The resource type is not touched.
			if (userSelectedCulture != null)
			{
				UserSelectedCulture = userSelectedCulture;
			}
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceContainer"/> class. All params must identify resource file components
        /// </summary>
        /// <param name="locale">Locale.</param>
        /// <param name="resourceId">Resource identifier.</param>
        /// <param name="assembly">Assembly.</param>
        /// <param name="userSelectedCulture">User selected culture.</param>
        public ResourceContainer(ILocale locale, string resourceId, Assembly assembly, CultureInfo userSelectedCulture = null)
		{
			Locale = locale;
			ResourceId = resourceId;
			Assembly = assembly;
            // The type is rebuilt from an assembly-qualified name. Type.GetType returns null when
            // it cannot find the type, and then the culture get and set do nothing.
            ResourceFileType = Type.GetType(resourceId + ", " + assembly.GetName().ToString());
			if (userSelectedCulture != null)
			{
				UserSelectedCulture = userSelectedCulture;
			}
		}

		[Obsolete]
        private void SetResourceFileCulture(CultureInfo cultureInfo, object target, string propertyName)
		{
			var propertyInfo = target?.GetType()?.GetRuntimeProperties()?.FirstOrDefault(p => string.Equals(p.Name, propertyName));
			propertyInfo?.SetValue(target, cultureInfo); //Reset Sets the Culture Context To the Resource File
		}

        private void SetResourceFileCulture(CultureInfo cultureInfo, Type target, string propertyName)
		{
			// Looks up a property by exact name and sets it with the type as the target, which is
			// ignored for a static property. If no such property exists, nothing happens.
			var propertyInfo = target?.GetRuntimeProperties()?.FirstOrDefault(p => string.Equals(p.Name, propertyName));
			propertyInfo?.SetValue(target, cultureInfo); //Reset Sets the Culture Context To the Resource File
		}

        private CultureInfo GetResourceFileCulture(Type target, string propertyName)
		{
			var propertyInfo = target?.GetRuntimeProperties()?.FirstOrDefault(p => string.Equals(p.Name, propertyName));
			// Returns null when the type or the property is missing.
			return (CultureInfo)propertyInfo?.GetValue(target);
		}

        /// <summary>
        /// Gets or sets the resource file culture.
        /// </summary>
        /// <value>The resource file culture.</value>
        public CultureInfo ResourceFileCulture
		{
			get
			{
                // Reads the static Culture property that generated resource types expose.
                return GetResourceFileCulture(_resourceFileType, "Culture");
			}

			set
			{
                SetResourceFileCulture(value, _resourceFileType, "Culture");
			}
		}

        /// <summary>
        /// Gets or sets the type of the resource file.
        /// </summary>
        /// <value>The type of the resource file.</value>
        public Type ResourceFileType
        {
            get
            {
                return _resourceFileType;
            }
            set
            {
                _resourceFileType = value;
            }
        }

        /// <summary>
        /// Gets or sets the resource identifier.
        /// </summary>
        /// <value>The resource identifier.</value>
        public string ResourceId
		{
			get
			{
				return _resourceId;
			}

			set
			{
				_resourceId = value;
			}
		}

        /// <summary>
        /// Gets or sets the assembly.
        /// </summary>
        /// <value>The assembly.</value>
        public Assembly Assembly
		{
			get
			{
				return _assembly;
			}

			set
			{
				_assembly = value;
			}
		}

        /// <summary>
        /// Gets or sets the user selected culture.
        /// </summary>
        /// <value>The user selected culture.</value>
        public CultureInfo UserSelectedCulture
		{
			get
			{
				// With nothing selected, this follows the Locale's current culture, and it may be
				// null if no Locale is set.
				if (_userSelectedCulture == null)
				{
					return GetDefaultCulture();
				}
				return _userSelectedCulture;
			}

			set
			{
				_userSelectedCulture = value;
                if (Locale != null)
                {
                    // The Locale is updated before the resource type, and both receive the same
                    // instance, including null.
                    Locale.SetLocale(_userSelectedCulture);
                }
				ResourceFileCulture = _userSelectedCulture;
			}
		}

        /// <summary>
        /// Gets the default culture.
        /// </summary>
        /// <returns>The default culture.</returns>
        public static CultureInfo GetDefaultCulture()
		{
            if (Locale != null)
            {
                return Locale.GetCurrentCultureInfo();
            }

            return null;
		}

        /// <summary>
        /// Callk right before resource look up
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="comment">Comment.</param>
        public string Localize(string key, string comment = null)
        {

            // Both values are checked before every lookup because the ILocale-only constructor
            // leaves them null.
            if (this.ResourceId == null || this.Assembly == null)
            {
                throw new ArgumentException("ResourceId and Assembly cannot be null. Make sure they are set or call InitSupportedLanguages");
            }

            // A new ResourceManager is created on every call, and nothing is cached between
            // lookups.
            var manager = new ResourceManager(this.ResourceId, this.Assembly);
            string translatedString = null;

            try
            {
                // Any exception and any missing key both leave translatedString null, and the
                // finally block turns that into the key. Example: Localize("Save") with no
                // matching entry returns "Save".
                translatedString = manager.GetString(key, this.UserSelectedCulture);
            }

            catch (ArgumentNullException)
            {

            }
            catch (InvalidOperationException)
            {

            }
            catch (MissingManifestResourceException)
            {

            }
            catch (Exception)
            {

            }
            finally
            {
                if (translatedString == null)
                    translatedString = key;
            }


            return translatedString;
        }

		public Action<CultureInfo> SetCulture
		{
			get
			{
				return _setCulture;
			}
			set
			{
				_setCulture = value;
			}
		}
	}
}
