// uniSWF stand-in: namespaces the game's files import but take nothing from.
namespace pumpkin.ui {}
namespace pumpkin.data {}
namespace pumpkin.geom {}
