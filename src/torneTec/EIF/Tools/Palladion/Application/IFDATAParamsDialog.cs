using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TorneTec.Hbc.Data;
using torneTec.EIF.Messages.Definitions.Interfaces;

namespace torneTec.EIF.Tools.Palladion.Application
{
    /// <summary>
    /// Shows the settings of one IF_DATA object in a property grid. Building the
    /// IFDataObjects.torneTec_EIF_&lt;ifDataType&gt; object fills its values from the SW module
    /// and writes them to the model, whether the dialog is shown or not.
    /// </summary>
    public class IFDATAParamsDialog : Form
    {
        public IFDATAParamsDialog(IEnumerable<string> memberNames, string ifDataType, Access access, IObjectBase ifData, string swModule)
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            IAccessTransaction tr = access.TransactionAspect.StartReadTransaction();
            foreach (string member in memberNames)
            {
                values.Add(member, access.DataAspect.GetDataAccessor<object>(member).GetValue(ifData));
            }
            access.TransactionAspect.EndReadTransaction(tr);

            torneTec.EIF.Object.Object configuration = torneTec.EIF.Object.Object.CreateObject<torneTec.EIF.Object.Object>("torneTec.EIF.GuiConfiguration");
            IFMessages messages = configuration.GetInterface<IFMessages>();
            Type ifDataClass = GetType().Assembly.GetType("IFDataObjects.torneTec_EIF_" + ifDataType);
            object ifDataObject = Activator.CreateInstance(ifDataClass, new object[] { access, values, ifData, swModule, messages });

            Text = ifDataType;
            Button buttonClose = new Button { Text = "Close", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            Controls.Add(new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = ifDataObject });
            Controls.Add(buttonClose);
            AcceptButton = buttonClose;
            Size = new System.Drawing.Size(520, 480);
        }
    }
}
