// Stand-ins for asset-store libraries that the scripts import but never use (DOTween, Save Game
// Free, Master Audio, OblaRia): an empty declaration each, so their using lines resolve. An empty
// namespace does not reach another assembly, so each holds one internal marker type.
namespace DG.Tweening { internal static class Marker { } }
namespace BayatGames.SaveGameFree { internal static class Marker { } }
namespace DarkTonic.MasterAudio { internal static class Marker { } }
namespace OblaRia { internal static class Marker { } }
