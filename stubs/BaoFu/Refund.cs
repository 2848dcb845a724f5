// Plain stand-in for the BaoFu payment SDK's real-time independent refund notice check (the SDK
// is not served): it checks that the certificate is named and that the notice carries the refund
// fields, and answers them; it verifies no signature.
using Newtonsoft.Json;

namespace QuaviNia.BaoFu.Payment.Dtos
{
    /// <summary>A refund notice to check: the certificate file and the posted fields as JSON.</summary>
    public class RefundNotifyValidRequestDto
    {
        public string CerFileName { get; set; }
        public string Content { get; set; }
    }

    /// <summary>The refund result read from a notice.</summary>
    public class RefundNotifyValidResponseDto
    {
        public string RefundTradeNo { get; set; }
        public string TradeNo { get; set; }
        public decimal RefundAmount { get; set; }
        public string RefundState { get; set; }
        public string FinishTime { get; set; }
    }
}

namespace QuaviNia.BaoFu.Payment
{
    using QuaviNia.BaoFu.Common;
    using QuaviNia.BaoFu.Payment.Dtos;

    /// <summary>Checks the provider's real-time independent refund notices.</summary>
    public static class RealTimeIndependentRefundNotify
    {
        private static readonly string[] Required = { "refund_trade_no", "trade_no", "refund_amount", "refund_state" };

        /// <summary>The notice's refund result, or why the notice is refused.</summary>
        public static ResponseData<RefundNotifyValidResponseDto> ValidData(RefundNotifyValidRequestDto request)
        {
            if (string.IsNullOrWhiteSpace(request?.CerFileName))
                return ResponseData<RefundNotifyValidResponseDto>.Fail("CER_MISSING", "No certificate file is named.");
            Dictionary<string, string> fields;
            try { fields = JsonConvert.DeserializeObject<Dictionary<string, string>>(request.Content ?? ""); }
            catch (JsonException) { fields = null; }
            if (fields == null)
                return ResponseData<RefundNotifyValidResponseDto>.Fail("CONTENT_INVALID", "The notice is not a field list.");
            var missing = Required.FirstOrDefault(name => !fields.TryGetValue(name, out var value) || string.IsNullOrWhiteSpace(value));
            if (missing != null)
                return ResponseData<RefundNotifyValidResponseDto>.Fail("PARAM_MISSING", $"The notice lacks {missing}.");
            if (!decimal.TryParse(fields["refund_amount"], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out var amount))
                return ResponseData<RefundNotifyValidResponseDto>.Fail("PARAM_INVALID", "refund_amount is not a number.");
            return ResponseData<RefundNotifyValidResponseDto>.Ok(new RefundNotifyValidResponseDto
            {
                RefundTradeNo = fields["refund_trade_no"],
                TradeNo = fields["trade_no"],
                RefundAmount = amount,
                RefundState = fields["refund_state"],
                FinishTime = fields.GetValueOrDefault("finish_time")
            });
        }
    }
}
