// Namespaces of other parts of the ERP that the module's files import but take nothing from.
namespace AGLogin {}
namespace PDln {}
namespace AGCls {}
namespace renrato.Components.WH.GZ {}
