using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Telerik.Sitefinity.Taxonomies;
using Telerik.Sitefinity.Taxonomies.Model;

namespace Migration.Classes
{
    /// <summary>
    /// Handles all taxonomy work
    /// </summary>
    public static class MigrationTaxonomies
    {
        /// <summary>
        /// Single() throws if there is not exactly one flat taxonomy or exactly one hierarchical
        /// taxonomy named "Categories", so a type initialization error here means the target site's
        /// taxonomies differ from that shape.
        /// </summary>
        static MigrationTaxonomies()
        {
            // initialize taxonomy manager and taxonomies
            m_TaxonomyManager = TaxonomyManager.GetManager();

            m_TagsTaxonomy = m_TaxonomyManager.GetTaxonomies<FlatTaxonomy>().Single();
            m_CategoriesTaxonomy = m_TaxonomyManager.GetTaxonomies<HierarchicalTaxonomy>().Where(t => t.Name == "Categories").Single();
        }

        /// <summary>
        /// Checks the taxonomy manager. The shared static manager may have lost its provider; a
        /// fresh manager is fetched before use, with the taxonomies read again through it.
        /// </summary>
        private static void CheckManagers()
        {
            if (m_TaxonomyManager.Provider == null)
            {
                m_TaxonomyManager = TaxonomyManager.GetManager();
                m_TagsTaxonomy = m_TaxonomyManager.GetTaxonomies<FlatTaxonomy>().Single();
                m_CategoriesTaxonomy = m_TaxonomyManager.GetTaxonomies<HierarchicalTaxonomy>().Where(t => t.Name == "Categories").Single();
            }
        }

        /// <summary>
        /// Looks a tag up by Name and creates and saves it only when missing, so a repeated tag
        /// reuses one taxon. The lookup spans all flat taxa, not just the tags taxonomy.
        /// </summary>
        private static FlatTaxon AddTagToTaxonomy(string tag, string language)
        {
            FlatTaxon taxon = m_TaxonomyManager.GetTaxa<FlatTaxon>().Where(t => t.Name == tag).FirstOrDefault();

            if (taxon == null)
            {
                taxon = m_TaxonomyManager.CreateTaxon<FlatTaxon>();

                // A multilingual site needs the title stored under the item's language; otherwise
                // the plain title is set.
                if (MigrationCultures.IsMultilingual)
                    taxon.Title[language] = tag;
                else
                    taxon.Title = tag;

                taxon.Name = tag;

                m_TagsTaxonomy.Taxa.Add(taxon);
                // Saved at once so the new taxon has a persisted Id before it is attached to the
                // organizer.
                m_TaxonomyManager.SaveChanges();
            }

            return taxon;
        }

        /// <summary>
        /// Adds each string in tags as a tag to a flat taxonomy if not existing already
        /// Then adds the taxon ids to organizer.
        /// </summary>
        /// <param name="tags">A list of tags to add to the current flat taxonomy as taxa</param>
        /// <param name="organizer">Organizer to associate the taxa to.</param>
        public static void AddTagsToOrganizer(List<string> tags, OrganizerBase organizer, string language)
        {
            CheckManagers();

            for (int i = 0; i < tags.Count; i++)
            {
                // Null or empty entries are skipped rather than created as blank tags.
                if (!string.IsNullOrEmpty(tags[i]))
                {
                    FlatTaxon taxon = AddTagToTaxonomy(tags[i], language);

                    // The check keeps the same tag from being attached twice when the list holds
                    // duplicates.
                    if (!organizer.TaxonExists(m_TagsTaxonomy.Name, taxon.Id))
                        organizer.AddTaxa(m_TagsTaxonomy.Name, taxon.Id);
                }
            }
        }

        /// <summary>
        /// Same find-or-create rule as for tags, matched by Name across all hierarchical taxa. A
        /// new category is added at the root of the Categories taxonomy.
        /// </summary>
        private static HierarchicalTaxon AddCategoryToTaxonomy(string category, string language)
        {
            HierarchicalTaxon taxon = m_TaxonomyManager.GetTaxa<HierarchicalTaxon>().Where(t => t.Name == category).FirstOrDefault();

            if (taxon == null)
            {
                taxon = m_TaxonomyManager.CreateTaxon<HierarchicalTaxon>();

                if (MigrationCultures.IsMultilingual)
                    taxon.Title[language] = category;
                else
                    taxon.Title = category;

                taxon.Name = category;

                m_CategoriesTaxonomy.Taxa.Add(taxon);
                m_TaxonomyManager.SaveChanges();
            }

            return taxon;
        }

        /// <summary>
        /// Adds the category to the categories taxonomy if not existing already
        /// Then adds the taxon id to organizer.
        /// </summary>
        /// <param name="category">Category to add</param>
        /// <param name="organizer">Organizer to associate the taxa to.</param>
        public static void AddCategoryToOrganizer(string category, OrganizerBase organizer, string language)
        {
            if (string.IsNullOrEmpty(category))
                return;

            CheckManagers();

            HierarchicalTaxon taxon = AddCategoryToTaxonomy(category, language);

            // "Category" is the field name the organizer uses for categories, unlike tags, which
            // use the taxonomy's own name.
            if (!organizer.TaxonExists("Category", taxon.Id))
                organizer.AddTaxa("Category", taxon.Id);
        }

        static TaxonomyManager m_TaxonomyManager;
        static FlatTaxonomy m_TagsTaxonomy;
        static HierarchicalTaxonomy m_CategoriesTaxonomy;
    }
}
