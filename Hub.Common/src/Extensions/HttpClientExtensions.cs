/*
 * Fetches files over HTTP: one method lists the file links on a directory-listing page by regex,
 * and the other streams a response body into a caller's stream in buffered chunks, passing each
 * chunk's size to a progress tracker.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Hub.Common.Extensions
{
	public static class HttpClientExtensions
	{
		public static IAsyncEnumerable<string> CrawlSubFilesAsync(this HttpClient client, string baseUrl)
		{
			// The request is sent only when the caller starts enumerating, since the local
			// iterator runs lazily.
			return CrawlFilesAsync(client, baseUrl);

			async IAsyncEnumerable<string> CrawlFilesAsync(HttpClient client, string baseUrl)
			{
				// Captures the href of each anchor inside a table cell, skipping an anchor whose
				// text starts with Parent Directory.
				var fileExpression = new Regex("<td> *<a href=\"(?<file>.*)\">(?!Parent Directory).*<\\/a> *<\\/td>", RegexOptions.IgnoreCase);
				var response = await client.GetAsync(baseUrl).ConfigureAwait(false);
				var responseBody = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
				var matches = fileExpression.Matches(responseBody);
				if (matches.Count == 0)
					yield break;
				foreach (Match match in matches)
				{
					if (match.Success)
						yield return match.Groups["file"].Value;
				}
			}
		}

		public async static Task DownloadStreamAsync(this HttpClient client, string sourceUri, System.IO.Stream outStream, IProgress<int> progress = null, int bufferSize = 4096*4, CancellationToken token = default(CancellationToken))
		{
			using (var response = await client.GetAsync(sourceUri, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
			{
				// -1 when the response has no Content-Length header.
				long contentLength = response.Content.Headers.ContentLength ?? -1;
				using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
				{
					await Task.Run(() =>
					{
						byte[] buffer = new byte[bufferSize];
						int bytes = 0;
						var copyProgress = new CopyProgressInfo(contentLength, progress);
						while ((bytes = stream.Read(buffer, 0, buffer.Length)) > 0)
						{
							// Cancellation is checked after each read, so a chunk already read is
							// dropped rather than written.
							token.ThrowIfCancellationRequested();
							outStream.Write(buffer, 0, bytes);
							copyProgress.AddBytes(bytes);
						}
					}).ConfigureAwait(false);
				}
			}
		}
	}
}
