/*
 * Three-way merge of newly generated text with a file on disk that may hold manual edits. The text
 * last written for a path is cached in a temp folder under the hash of that path. The diff from
 * that cached base to the new output is applied as patches to the file on disk, so edits outside
 * the changed regions survive regeneration.
 */
#region Using Directives
using System.Collections.Generic;
using System.IO;
using System.Linq;

using EntityDeveloper;
using EntityDeveloper.Common;
using EntityDeveloper.TemplateEngine;

using DiffMatchPatch;

using System.Text;
#endregion Using Directives

namespace Devart.EntityDeveloper.Vs
{
	internal sealed class PlainTextMerger
	{
		internal static readonly PlainTextMerger Instance = new PlainTextMerger();

		private string cachePath;

		#region Constructors
		private PlainTextMerger()
		{
			cachePath = cachePath = Path.Combine(Path.GetTempPath(), @"EntityDeveloper\MergeCache");
		}
		#endregion Constructors

		#region Methods

		internal StringBuilder Merge(OutputFile first, string fileName)
		{
			// Example: a path whose hash is 12345 is cached as
			// %TEMP%\EntityDeveloper\MergeCache\12345.
			int hashCode = fileName.GetHashCode();
			string cacheFile = Path.Combine(cachePath, hashCode.ToString());
            // Without the target file or a cached base there is nothing to merge. The new output
            // becomes the base and is returned unchanged.
            if (!File.Exists(fileName) || !File.Exists(cacheFile))
			{
				if (!Directory.Exists(cachePath))
					Directory.CreateDirectory(cachePath);
				File.WriteAllText(cacheFile, first.Source.ToString());
				return first.Source;
			}
			else
			{
				string origin = File.ReadAllText(cacheFile);
				string second = File.ReadAllText(fileName);
				string current = first.Source.ToString();
				diff_match_patch dmp = new diff_match_patch();
				List<Patch> p = dmp.patch_make(origin, current);
				// Yields the patched text plus one success flag per patch.
				object[] results = dmp.patch_apply(p, second);
				if (results != null && results.Length == 2)
				{
					bool[] boolResults = results[1] as bool[];
					if (boolResults != null && boolResults.Length>0)
					{
						// The result is accepted, and cached as the next base, only when every
						// patch applied. Otherwise null is returned and the old base stays.
						// Identical base and output give zero patches, an empty flag array, and so
						// null.
						if(!boolResults.Any(r => !r))
						{
							File.WriteAllText(cacheFile, current);
							return new StringBuilder(results[0] as string);
						}
					}
				}
			}
			return null;
		}
		#endregion Methods
	}
}
