/*
 * Keeps a list of distinct non-empty strings, and Add stores a string only if no exact,
 * case-sensitive match is already there.
 */
using System.Collections.Generic;

namespace Seal.Collection
{
	public class DuplicateChecker
	{
		private const bool AllowNullData = true; // 빈 데이터 추가 허용
		private List<string> List;

		public DuplicateChecker()
		{
			List = new List<string>();
		}

		public bool Add(string data)
		{
			// Null or empty input is never stored, and the call returns the AllowNullData value.
			if (string.IsNullOrEmpty(data))
			{
				return AllowNullData;
			}

			if (!Exists(data))
			{
				List.Add(data);
				return true;
			}
			return false;
		}

		public bool Exists(string data)
		{
			if (!string.IsNullOrEmpty(data))
			{
				foreach (string value in List)
				{
					if (value == data)
						return true;
				}
			}
			return false;
		}
	}
}
