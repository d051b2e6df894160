// The Classes units name these in their usings; an empty declaration lets them compile whether
// or not the namespace's own code is in the build yet.
namespace Elrevia.Vcl.Variants { }
namespace Elrevia.Vcl.ComCtrls { }
