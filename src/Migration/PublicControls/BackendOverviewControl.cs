/*
 * Renders the migration screen as HTML with an inline script that calls MigrationService.svc by
 * GET and takes each JSON reply from the property named after the method plus "Result". Get counts
 * clears the log before it asks for counts. Start sends the checked sections, the provider names
 * and the two page options to MigrationStart, and reads the log every two seconds until that one
 * request answers. Cancel only asks the service to stop, and the next log read shows whether it
 * did.
 */
using System;
using System.Web.UI;
using Migration.Classes;

namespace Migration.PublicControls
{
    /// <summary>
    /// The migration screen. It drives MigrationService with GET requests from the browser:
    /// counts, the sections to import, the providers, the page options, Start, Cancel and the log.
    /// </summary>
    public class BackendOverviewControl : Control
    {
        /// <summary>
        /// Each section's key, as DoMigration maps it, its label and the counts shown beside it.
        /// </summary>
        static readonly string[,] m_Sections =
        {
            { "Migrate_Roles", "Roles", "RolesCount" },
            { "Migrate_Users", "Users", "UsersCount" },
            { "Migrate_MetaDataDefinitions", "Metadata definitions", "" },
            { "Migrate_GenericContent", "Generic content", "GenericContentsCount" },
            { "Migrate_News", "News", "NewsCount" },
            { "Migrate_Blogs", "Blogs and blog posts", "BlogsCount BlogPostsCount" },
            { "Migrate_Events", "Events", "EventsCount" },
            { "Migrate_Libraries", "Image, document and video libraries", "ImageLibrariesCount DocumentLibrariesCount VideoLibrariesCount" },
            { "Migrate_Themes", "Themes", "ThemesCount" },
            { "Migrate_Templates", "Templates", "TemplatesCount" },
            { "Migrate_Pages", "Pages", "PagesCount" }
        };

        /// <summary>
        /// The parameters of MigrationStart that name a provider, with their labels.
        /// </summary>
        static readonly string[,] m_Providers =
        {
            { "rolesProvider", "Roles" },
            { "usersProvider", "Users" },
            { "librariesProvider", "Libraries" },
            { "genericContentsProvider", "Generic content" },
            { "newsProvider", "News" },
            { "blogsProvider", "Blogs" },
            { "eventsProvider", "Events" }
        };

        /// <summary>
        /// Keeps the page that hosts the screen, which the page import loads user controls with.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Overwritten on every load, so the static setting holds the page of the most recent
            // request to this screen.
            MigrationSettings.ModulePage = Page;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<div id=\"migration\"><h1>Migration</h1><p><label>Source site address <input type=\"text\" id=\"siteUrl\" size=\"50\"/></label> <button type=\"button\" id=\"getCounts\">Get counts</button></p><table>");
            // A checkbox value is the section key that Start joins with commas into
            // checkedBoxesToMigrate. The data-counts attribute holds the third column: names of
            // fields of the counts reply, separated by spaces. It is empty for metadata
            // definitions, which therefore show no count. For 2 image, 5 document and 0 video
            // libraries the libraries cell shows "2 / 5 / 0".
            for (int i = 0; i < m_Sections.GetLength(0); i++)
                writer.Write("<tr><td><label><input type=\"checkbox\" name=\"section\" value=\"{0}\" checked=\"checked\"/> {1}</label></td><td class=\"count\" data-counts=\"{2}\"></td></tr>", m_Sections[i, 0], m_Sections[i, 1], m_Sections[i, 2]);
            writer.Write("</table><fieldset><legend>Providers (empty for the default provider)</legend>");
            // The input name is the MigrationStart parameter name and its text goes as the value,
            // so an empty box sends an empty string.
            for (int i = 0; i < m_Providers.GetLength(0); i++)
                writer.Write("<label>{1} <input type=\"text\" class=\"provider\" name=\"{0}\"/></label><br/>", m_Providers[i, 0], m_Providers[i, 1]);
            // Both options reach the service as the text true or false, the checked value passed
            // through encodeURIComponent.
            writer.Write("</fieldset><p><label><input type=\"checkbox\" id=\"createContentBlocksOnErrors\"/> Create content blocks for user controls that can't be migrated</label><br/><label><input type=\"checkbox\" id=\"rewriteRegisterTags\"/> Rewrite the Register directives of user controls that can't be migrated</label></p>");
            writer.Write("<p><button type=\"button\" id=\"start\">Start</button> <button type=\"button\" id=\"cancel\">Cancel</button> <span id=\"status\"></span></p><div id=\"log\"></div></div>");
            // The call function yields null when the reply text does not begin with '{', so a
            // failed counts request leaves the cells empty. showLog drops a leading CANCELLED from
            // the log and sets the status to Cancelled only while running is true. Running is
            // cleared after the final log read, so a marker written at the end of a run still
            // shows. The two-second timer is what shows progress, since the status changes from
            // Running only when MigrationStart answers.
            writer.Write(@"<script>
(function () {
  var service = '" + ResolveUrl("~/MigrationService.svc") + @"/';
  function $(id) { return document.getElementById(id); }
  function call(method, params) {
    var query = Object.keys(params || {}).map(function (k) { return k + '=' + encodeURIComponent(params[k]); }).join('&');
    return fetch(service + method + (query ? '?' + query : '')).then(function (r) { return r.text(); })
      .then(function (t) { return t.charAt(0) === '{' ? JSON.parse(t)[method + 'Result'] : null; });
  }
  var running = false;
  function showLog() {
    return call('GetLog').then(function (log) {
      var cancelled = running && log.indexOf('CANCELLED') === 0;
      $('log').innerHTML = log.replace(/^CANCELLED/, '');
      if (cancelled) $('status').textContent = 'Cancelled';
    });
  }
  $('getCounts').onclick = function () {
    document.querySelectorAll('.count').forEach(function (cell) { cell.textContent = ''; });
    call('ClearLog').then(function () { return call('GetMigrationCounts', { siteUrl: $('siteUrl').value }); }).then(function (counts) {
      if (counts) document.querySelectorAll('.count').forEach(function (cell) {
        cell.textContent = cell.getAttribute('data-counts').split(' ').filter(Boolean).map(function (n) { return counts[n]; }).join(' / ');
      });
      return showLog();
    });
  };
  $('start').onclick = function () {
    var params = { siteUrl: $('siteUrl').value,
      checkedBoxesToMigrate: Array.prototype.map.call(document.querySelectorAll('input[name=section]:checked'), function (c) { return c.value; }).join(','),
      createContentBlocksOnErrors: $('createContentBlocksOnErrors').checked, rewriteRegisterTags: $('rewriteRegisterTags').checked };
    document.querySelectorAll('.provider').forEach(function (p) { params[p.name] = p.value; });
    running = true;
    $('status').textContent = 'Running...';
    var timer = setInterval(showLog, 2000);
    call('MigrationStart', params).then(function (result) {
      clearInterval(timer);
      $('status').textContent = result;
      return showLog();
    }).then(function () { running = false; });
  };
  $('cancel').onclick = function () { call('CancelMigration'); };
})();
</script>");
        }
    }
}
