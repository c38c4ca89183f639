using System.Collections.Generic;
using UnityEngine;

namespace Our {
  [System.Serializable]
  public class CurrencyConversionData {
    private const string TAG = "CurrencyConversionData: ";

    [SerializeField]
    private List<Plateau> _Plateaus = new List<Plateau>();

    [System.Serializable][Our.TableEditor.RowData("Plateau", "Plateau Count")]
    public class Plateau {
      [SerializeField][Newtonsoft.Json.JsonProperty]
      public int _InputCurrency;
      [SerializeField][Newtonsoft.Json.JsonProperty]
      public int _OutputCurrency;

      public Plateau(int inputCurrency, int outputCurrency) {
        _InputCurrency = inputCurrency;
        _OutputCurrency = outputCurrency;
      }
    }


    public float ConvertCurrency(float inputCurrencyValue) {
      // Picks the first plateau whose input is at least the value, so plateaus must be sorted by
      // rising input; a value above the last plateau continues along the last segment.
      var plateauIndex = _Plateaus.FindIndex(p => p._InputCurrency >= inputCurrencyValue);
      if (plateauIndex < 0) {
        if (_Plateaus.Count == 0) {
          Debug.LogWarning(TAG + "No plateaus defined, returning input unchanged");
          return inputCurrencyValue;
        }
        plateauIndex = _Plateaus.Count - 1;
      }
      var currentPlateau = _Plateaus[plateauIndex];
      // Below the first plateau, interpolation starts from the origin (0, 0).
      var lastPlateau =
        plateauIndex == 0 ? new Plateau(0, 0) : _Plateaus[plateauIndex - 1];


      // linear function according to current input value and plateaus:
      // (input - lastplateau.in) / (currentplateau.in - lastplateau.in) = (outputvalue - lastplateau.out)/(currentplateau.out - lastplateau.out)
      // outputvalue = (input - lastplateau.in) / [(currentplateau.in - lastplateau.in)/(currentplateau.out - lastplateau.out)] + lastplateau.out
      // simplified ....
      float input = inputCurrencyValue;
      float lastInput = lastPlateau._InputCurrency;
      float currentInput = currentPlateau._InputCurrency;
      float currentOutput = currentPlateau._OutputCurrency;
      float lastOutput = lastPlateau._OutputCurrency;
      // Linear interpolation between plateaus, e.g. plateaus (0,0) and (100,10) with input 50 give
      // 5. Equal outputs on adjacent plateaus divide by zero.
      float output = (input - lastInput) / ((currentInput - lastInput) / (currentOutput - lastOutput)) + lastOutput;


      // Any input of 1 or more yields at least 1; smaller inputs keep the raw result.
      return inputCurrencyValue < 1.0f ? output : Mathf.Max(1.0f, output);
    }
  }
}
