// Namespaces that DBClient files import but whose units are not in the build (Grids, Menus, StdCtrls:
// the screen parts, until they join; ComObj, WinTypes, FmtBcd, DBCommonTypes, DBTables, SimpleDS, mconnect,
// SharedCom, SharedDB, CustomUpdate: nothing of them is used). Declaring them keeps the using directives valid.
namespace Elrevia.Vcl.Grids { }
namespace Elrevia.Vcl.Menus { }
namespace Elrevia.Vcl.StdCtrls { }
namespace Elrevia.Vcl.ComObj { }
namespace Elrevia.Vcl.WinTypes { }
namespace Elrevia.Vcl.FmtBcd { }
namespace Elrevia.Vcl.DBCommonTypes { }
namespace Elrevia.Vcl.DBTables { }
namespace Elrevia.Vcl.SimpleDS { }
namespace Elrevia.Vcl.mconnect { }
namespace Elrevia.Vcl.SharedCom { }
namespace Elrevia.Vcl.SharedDB { }
namespace Elrevia.Vcl.CustomUpdate { }
