// Stand-in for the Visual Studio Tools for Office runtime (Microsoft.Office.Tools): the add-in base
// class the host loads and unloads, and the ribbon controls with what the designer code sets.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Tools.Ribbon;

namespace Microsoft.Office.Tools
{
    /// <summary>
    /// What the host hands an add-in: here only the factory of its ribbons.
    /// </summary>
    public class Factory
    {
        readonly RibbonFactory ribbonFactory = new RibbonFactory();

        public RibbonFactory GetRibbonFactory() => ribbonFactory;
    }

    public abstract class AddInBase
    {
        protected AddInBase(Factory factory)
        {
            Factory = factory;
        }

        public Factory Factory { get; }

        public event EventHandler Startup;
        public event EventHandler Shutdown;

        /// <summary>
        /// The add-in's ribbons, created and loaded by Load.
        /// </summary>
        public List<RibbonBase> Ribbons { get; } = new List<RibbonBase>();

        protected virtual void Initialize() { }
        protected abstract void FinishInitialization();
        protected void OnStartup() => Startup?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Called by the host: initializes the add-in, creates each ribbon class of its assembly and
        /// raises its Load, then raises Startup.
        /// </summary>
        public void Load()
        {
            Initialize();
            foreach (Type type in GetType().Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(RibbonBase)) && !t.IsAbstract))
            {
                var ribbon = (RibbonBase)Activator.CreateInstance(type);
                Ribbons.Add(ribbon);
                ribbon.RaiseLoad();
            }
            FinishInitialization();
        }

        /// <summary>
        /// Called by the host when it closes.
        /// </summary>
        public void Unload() => Shutdown?.Invoke(this, EventArgs.Empty);
    }
}

namespace Microsoft.Office.Tools.Ribbon
{
    public enum RibbonControlIdType { Custom, Office }

    public class RibbonControlId
    {
        public RibbonControlIdType ControlIdType { get; set; }
    }

    public class RibbonUIEventArgs : EventArgs { }
    public delegate void RibbonUIEventHandler(object sender, RibbonUIEventArgs e);
    public class RibbonControlEventArgs : EventArgs { }
    public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);

    public class RibbonComponent : System.ComponentModel.Component
    {
        public string Name { get; set; }
        public void SuspendLayout() { }
        public void ResumeLayout(bool performLayout) { }
        public void PerformLayout() { }
    }

    public class RibbonControl : RibbonComponent
    {
        public string Label { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
    }

    public class RibbonLabel : RibbonControl { }

    public class RibbonButton : RibbonControl
    {
        public Image Image { get; set; }
        public bool ShowImage { get; set; }
        public RibbonControlSize ControlSize { get; set; }
        public string OfficeImageId { get; set; }
        public event RibbonControlEventHandler Click;

        /// <summary>
        /// Called by the host when the user clicks the button.
        /// </summary>
        public void PerformClick() => Click?.Invoke(this, new RibbonControlEventArgs());
    }

    public class RibbonGroup : RibbonControl
    {
        public List<RibbonControl> Items { get; } = new List<RibbonControl>();
    }

    public class RibbonTab : RibbonControl
    {
        public RibbonControlId ControlId { get; } = new RibbonControlId();
        public List<RibbonGroup> Groups { get; } = new List<RibbonGroup>();
    }

    public class RibbonFactory
    {
        internal readonly List<RibbonBase> ribbons = new List<RibbonBase>();

        public RibbonTab CreateRibbonTab() => new RibbonTab();
        public RibbonGroup CreateRibbonGroup() => new RibbonGroup();
        public RibbonLabel CreateRibbonLabel() => new RibbonLabel();
        public RibbonButton CreateRibbonButton() => new RibbonButton();
    }

    public class RibbonBase : RibbonComponent
    {
        public RibbonBase(RibbonFactory factory)
        {
            Factory = factory;
            factory.ribbons.Add(this);
        }

        public RibbonFactory Factory { get; }
        public string RibbonType { get; set; }
        public List<RibbonTab> Tabs { get; } = new List<RibbonTab>();
        public event RibbonUIEventHandler Load;

        internal void RaiseLoad() => Load?.Invoke(this, new RibbonUIEventArgs());
    }

    public class RibbonCollectionBase
    {
        readonly RibbonFactory factory;

        protected RibbonCollectionBase(RibbonFactory factory)
        {
            this.factory = factory;
        }

        protected T GetRibbon<T>() where T : RibbonBase => factory.ribbons.OfType<T>().FirstOrDefault();
    }
}
