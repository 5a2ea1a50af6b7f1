// Namespaces of the studio framework that the game's files import but take no type from. Declared
// empty so those using directives compile (Common.UI comes with Common.UI.Widget).
//
// Common.Debug is one of them. Inside namespace Common.* a bare `Debug` would now mean this namespace
// rather than UnityEngine.Debug, so the framework files write UnityEngine.Debug in full; no game file
// is declared inside namespace Common, and a `using Common.Debug;` imports no name, so the game's
// `Debug` calls are unaffected.
namespace Common.Pattern { }
namespace Common.Mobile.Gestures { }
namespace Common.Effects { }
namespace Common.Effects.Actions { }
namespace Common.Signal.Environment { }
namespace Common.Tweener { }
namespace Common.AnimTools { }
namespace Common.Event { }
namespace Common.Debug { }
namespace Common.Analytics { }
namespace Common.Facades { }
namespace Common.MVC { }
namespace Common.Managers { }
namespace Common.Pooling { }
namespace Common.Sound { }
namespace Common.UI.Widget { }
namespace Common.Attributes { }
namespace Common.Singleton { }
