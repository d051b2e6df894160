// The Clipbrd unit names Dialogs in its usings; an empty declaration lets it compile whether or
// not the Dialogs unit's own code is in the build yet.
namespace Elrevia.Vcl.Dialogs { }
