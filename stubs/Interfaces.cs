// Stand-in for the torneTec EIF host program's plug-in interfaces, as far as the A2L exporter
// plug-in implements or calls them.
using System.Collections.Generic;
using System.Windows.Forms;

namespace torneTec.EIF.GUI.Definitions.Interfaces
{
    public interface IFExport
    {
        void Config(object Tool, Control parent);
        void Perform(object Tool, object exporter);
        List<string> GetProperties(object obj);
    }

    public interface IFExportChildren
    {
        object GetControls(object obj, out Control[] controls, out object[] defValues);
        string GetStepName(string text);
        void SetParameters(object obj, object valuesDict);
        void RemoveAll();
    }

    public interface IFWizChildControls
    {
        void GetControls(out Control[] controls, out object[] defValues);
        string GetStepName(string text);
        bool? GetValidatedParams(out object pageParams, out Control invalidCtrl, bool showMessages);
        string GetHelpID();
    }

    public interface IFGUILibrary
    {
        object GetManagementAccess();
        object GetKernelAccess();
        string GetProjectFolder();
    }

    public interface IFExportA2L_IFDATA
    {
        string GetA2LModule(object a2lObj, object applObj, int moduleNo, string SWModuleName);
    }
}

namespace torneTec.Common.Foundation.BasicDataStructureInterfaces
{
    // The plug-in imports this namespace of the host and uses nothing of it; a namespace exists
    // in an assembly only through a type.
    interface INamespaceMarker { }
}
