// Stand-in for the maker's tier framework FENLEREN.Infra.Tiers, which this repository lacks and
// no registry serves: the facade members that PermitAssignForm calls.
using System.Data;
using FENLEREN.Data;

namespace FENLEREN.Infra.Tiers.Interfaces
{
	public interface IBusinessFacadeLayerBase
	{
		DataRowBase GetByID(Identity id);
		DataTableBase GetByCriteria(Criteria criteria);
		void UpdateBatch(DataSet dataSet);
	}
}
