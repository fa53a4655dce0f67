// Stand-in for the namespaces of the maker's in-house libraries and of a notification plugin:
// the game's files import them (GAPS.md §4.11) but use nothing from them by name.
namespace PELNORO { }
namespace PELNORO.SM { }
namespace LoadXml { }
namespace Assets.SimpleAndroidNotifications { }
