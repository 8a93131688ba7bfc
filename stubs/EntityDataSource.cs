// Stand-in for System.Web.Entity's EntityDataSource (not in Mono nor served): a SqlDataSource over one table.
using System;
using System.Collections;
using System.Configuration;
using System.Linq;
using System.Web;

namespace System.Web.UI.WebControls
{
    public class EntityDataSource : SqlDataSource
    {
        string where = "";
        public string EntitySetName { get; set; }
        public string Where { get { return where; } set { where = value; SetSelectCommand(); } }
        public bool EnableUpdate { get; set; }
        public ParameterCollection WhereParameters => SelectParameters;

        protected override void OnInit(EventArgs e)
        {
            ConnectionStringSettings cs = ConfigurationManager.ConnectionStrings[ConnectionString.Replace("name=", "")];
            ConnectionString = cs.ConnectionString;
            ProviderName = cs.ProviderName;
            CancelSelectOnNullParameter = false;
            SetSelectCommand();
            base.OnInit(e);
        }

        /// <summary>
        /// Where is pasted into SQL with every "it." removed and EntitySetName used as the table
        /// name, unlike System.Web.Entity's EntityDataSource, which reads Where as Entity SQL over
        /// the entity set.
        /// </summary>
        void SetSelectCommand() => SelectCommand = "select * from " + EntitySetName + (where == "" ? "" : " where " + where.Replace("it.", ""));

        protected override SqlDataSourceView CreateDataSourceView(string viewName) => new EntityDataSourceView(this, viewName, Context);

        class EntityDataSourceView : SqlDataSourceView
        {
            readonly EntityDataSource owner;

            public EntityDataSourceView(EntityDataSource owner, string name, HttpContext context) : base(owner, name, context) { this.owner = owner; }

            public override bool CanUpdate => owner.EnableUpdate;

            // UPDATE of the row's columns, found by its keys.
            protected override int ExecuteUpdate(IDictionary keys, IDictionary values, IDictionary oldValues)
            {
                UpdateCommand = "update " + owner.EntitySetName + " set " + string.Join(", ", values.Keys.Cast<string>().Where(k => !keys.Contains(k)).Select(k => k + " = @" + k))
                    + " where " + string.Join(" and ", keys.Keys.Cast<string>().Select(k => k + " = @" + k));
                return base.ExecuteUpdate(keys, values, oldValues);
            }
        }
    }
}
