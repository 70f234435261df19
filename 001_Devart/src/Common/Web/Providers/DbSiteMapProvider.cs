/*
 * Site map provider that builds its tree once from the aspnet_SiteMap table of its application:
 * the row without a parent is the root, and every other row hangs under the row its ParentId names.
 * Roles are a list separated by commas or semicolons. Subclasses supply the connection and the
 * parameter prefixes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration.Provider;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Web;

namespace Devart.Common.Web.Providers
{
  public abstract class DbSiteMapProvider : StaticSiteMapProvider
  {
    private readonly object syncRoot = new object();
    private SiteMapNode rootNode;
    private string connectionString;
    private string applicationName;

    public override void Initialize(string name, NameValueCollection config)
    {
      if (config == null)
        throw new ArgumentNullException("config");
      if (string.IsNullOrEmpty(name))
        name = "DbSiteMapProvider";
      base.Initialize(name, config);
      config.Remove("description");
      config.Remove("securityTrimmingEnabled");

      applicationName = DbCorehelper.ExtractApplicationName(config);
      connectionString = DbCorehelper.ExtractConnectionString(config);
      DbCorehelper.ProcessUnrecognizedAttribute(config);
    }

    public string ApplicationName
    {
      get { return applicationName; }
    }

    /// <summary>
    /// Built on the first call; later calls return the same root until the provider is cleared.
    /// </summary>
    public override SiteMapNode BuildSiteMap()
    {
      lock (syncRoot)
      {
        if (rootNode != null)
          return rootNode;

        Clear();
        Dictionary<int, SiteMapNode> nodes = new Dictionary<int, SiteMapNode>();
        Dictionary<int, List<int>> children = new Dictionary<int, List<int>>();
        int? rootId = null;

        using (DbConnection connection = CreateConnection())
        {
          connection.ConnectionString = connectionString;
          connection.Open();
          DbCommand command = connection.CreateCommand();
          command.CommandText = "SELECT Id, Title, Description, Url, Roles, ParentId FROM aspnet_SiteMap WHERE ApplicationName = "
            + ParameterSqlPrefix + "ApplicationName ORDER BY Id";
          DbParameter parameter = command.CreateParameter();
          parameter.ParameterName = ParameterNamePrefix + "ApplicationName";
          parameter.DbType = DbType.String;
          parameter.Value = applicationName;
          command.Parameters.Add(parameter);

          using (DbDataReader reader = command.ExecuteReader())
          {
            while (reader.Read())
            {
              int id = Convert.ToInt32(reader.GetValue(0));
              string roles = GetString(reader, 4);
              string[] roleList = string.IsNullOrEmpty(roles) ? null : roles.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
              if (roleList != null)
                for (int i = 0; i < roleList.Length; i++)
                  roleList[i] = roleList[i].Trim();

              nodes[id] = new SiteMapNode(this, id.ToString(CultureInfo.InvariantCulture), GetString(reader, 3), GetString(reader, 1), GetString(reader, 2),
                roleList, null, null, null);
              if (reader.IsDBNull(5))
              {
                if (rootId.HasValue)
                  throw new ProviderException("The site map table has more than one root node.");
                rootId = id;
              }
              else
              {
                int parentId = Convert.ToInt32(reader.GetValue(5));
                List<int> list;
                if (!children.TryGetValue(parentId, out list))
                  children[parentId] = list = new List<int>();
                list.Add(id);
              }
            }
          }
        }

        if (!rootId.HasValue)
          return null;

        // The root is set first: AddNode looks nodes up through BuildSiteMap, which must then
        // return at once. Parents are added before their children, whatever the id order.
        rootNode = nodes[rootId.Value];
        AddNode(rootNode, null);
        Queue<int> queue = new Queue<int>();
        queue.Enqueue(rootId.Value);
        while (queue.Count > 0)
        {
          int parentId = queue.Dequeue();
          List<int> list;
          if (!children.TryGetValue(parentId, out list))
            continue;
          foreach (int id in list)
          {
            AddNode(nodes[id], nodes[parentId]);
            queue.Enqueue(id);
          }
        }
        return rootNode;
      }
    }

    protected override SiteMapNode GetRootNodeCore()
    {
      return BuildSiteMap();
    }

    protected override void Clear()
    {
      lock (syncRoot)
      {
        rootNode = null;
        base.Clear();
      }
    }

    private static string GetString(IDataReader reader, int i)
    {
      return reader.IsDBNull(i) ? null : Convert.ToString(reader.GetValue(i)).TrimEnd();
    }

    protected abstract DbConnection CreateConnection();

    protected virtual string ParameterSqlPrefix
    {
      get { return ":"; }
    }

    protected virtual string ParameterNamePrefix
    {
      get { return ""; }
    }
  }
}
