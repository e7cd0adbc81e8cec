/*
 * Provides editor support for the M languages. Each opened buffer gets an ExtendedSource whose
 * ExtendedColorizer runs over a fresh ExtendedScanner, and each view gets an ExtendedViewFilter. A
 * new source is joined to the Project that the package finds for its file and added to that
 * Project, and closing the source removes it again. Idle time is passed on to the package, which
 * hands it to every Project.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Package;
using Microsoft.VisualStudio.TextManager.Interop;

namespace Microsoft.Modeling.Languages.Tools
{
    /// <summary>
    /// The language service of the Microsoft.Modeling languages. Analysis is the project's AuthoringServices',
    /// so parsing gives no scope.
    /// </summary>
    [Guid("8B3F6E1A-74C2-4D59-B0E8-2A6D9C5F1E37")]
    public class ExtendedLanguageService : LanguageService
    {
        /// <summary>
        /// Used both as Name and in the package's language service registration.
        /// </summary>
        public const string LanguageName = "M";

        readonly AuthoringPackage package;
        LanguagePreferences preferences;

        public ExtendedLanguageService(AuthoringPackage package)
        {
            this.package = package;
        }

        public AuthoringPackage Package
        {
            get { return this.package; }
        }

        public override string Name
        {
            get { return LanguageName; }
        }

        public override LanguagePreferences GetLanguagePreferences()
        {
            if (this.preferences == null)
            {
                // Made on the first request and reused afterwards. Init runs before the indent
                // style is forced to Smart, so that setting wins over whatever Init set.
                this.preferences = new LanguagePreferences(this.Site, typeof(ExtendedLanguageService).GUID, this.Name);
                this.preferences.Init();
                // ExtendedViewFilter handles smart indent
                this.preferences.IndentStyle = IndentingStyle.Smart;
            }
            return this.preferences;
        }

        public override string GetFormatFilterList()
        {
            return "M Files (*.m)|*.m|Grammars (*.zed)|*.zed|Samples (*.sam)|*.sam|Syntax Trees (*.ast)|*.ast";
        }

        public override Source CreateSource(IVsTextLines buffer)
        {
            // The colorizer is built before the source because the base constructor takes it.
            ExtendedSource source = new ExtendedSource(this, buffer, this.GetColorizer(buffer));
            // The Project must be found before AddBuffer. A failing lookup in FindProject throws,
            // and no source is returned.
            source.Owner = this.package.FindProject(source.GetFilePath());
            source.Owner.AddBuffer(source);
            return source;
        }

        public override void OnCloseSource(Source source)
        {
            ExtendedSource extSource = (ExtendedSource)source;
            // The buffer leaves its Project before the base closes the source.
            extSource.Owner.RemoveBuffer(extSource);
            base.OnCloseSource(source);
        }

        public override ViewFilter CreateViewFilter(CodeWindowManager mgr, IVsTextView newView)
        {
            return new ExtendedViewFilter(mgr, newView);
        }

        public override Colorizer GetColorizer(IVsTextLines buffer)
        {
            // Each call builds a new colorizer and scanner, so every buffer has its own line cache
            // and scan position.
            return new ExtendedColorizer(this, buffer, this.GetScanner(buffer));
        }

        public override IScanner GetScanner(IVsTextLines buffer)
        {
            return new ExtendedScanner();
        }

        public override AuthoringScope ParseSource(ParseRequest req)
        {
            return null;
        }

        public override void OnIdle(bool periodic)
        {
            base.OnIdle(periodic);
            // Hands the idle time to the package, which hands it to each Project.
            this.package.OnIdle();
        }
    }
}
