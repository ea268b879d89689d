// Namespaces that files of src import and that hold nothing they use.
namespace Game {}
namespace Game.Info {}
namespace Game.Battle {}
namespace GameParameter {}
namespace Message {}
namespace UI {}
