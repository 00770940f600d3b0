/*
 * Mutable struct pairing two Uri fields; assigning it copies both references.
 */
using System;

namespace HelpStandardizationBrick
{
	internal struct UriAndQuery
	{
		public Uri Uri;
		public Uri Query;
	}
}
