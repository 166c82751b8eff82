namespace Raldatro.DrareTro.Base.Dns
{
	/// <summary>
	/// The answer and additional records of a DNS response.
	/// </summary>
	public class DnsResponse
	{
		private readonly DnsAnswers _answers = new DnsAnswers();
		private readonly DnsAnswers _additionals = new DnsAnswers();

		public DnsAnswers Answers
		{
			get { return _answers; }
		}

		public DnsAnswers Additionals
		{
			get { return _additionals; }
		}
	}
}
