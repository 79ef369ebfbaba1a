/*
 * Hands its data access and logger to its base class and reports every pair of columns as equal.
 */
using System.ComponentModel.Design;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Security.Permissions;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Xml.XPath;

using MelmeTro;

namespace Asn1Codec {
  internal sealed partial class ColumnComparer : CommandTimeoutSetter {
    public ColumnComparer(dbops.RealDbDataAccess dataAccess, EvdeFen.Sql.ILogger logger) : base(dataAccess, logger, 1) {}
    /// <summary>
    /// Returns 0 for any pair, so callers see left and right as equal whatever they hold.
    /// </summary>
    protected internal override int CompareColumns(EvdeFen.Sql.ColumnInfo left, EvdeFen.Sql.ColumnInfo right) { return 0;}
  }
}
