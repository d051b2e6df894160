// Namespaces that Db files import but whose units are not in the build yet (Forms, Controls: the
// screen parts; XSBuiltIns: nothing of it is used). Declaring them keeps the using directives valid.
namespace Elrevia.Vcl.Forms { }
namespace Elrevia.Vcl.Controls { }
namespace Elrevia.Vcl.XSBuiltIns { }
