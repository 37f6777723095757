// Stand-ins for the third-party namespaces that files import but take nothing from (GALBENO,
// Achievements, com.rlabrecque.localtext, Hydra.HydraCommon.Utils): declared so the usings compile.
namespace GALBENO { }
namespace Achievements { }
namespace com.rlabrecque.localtext { }
namespace Hydra.HydraCommon.Utils { }
