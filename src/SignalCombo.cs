/*
 * Combines the values of every source that has signalled it into its own Value, using the chosen
 * operation. Sources register on their first signal and stay registered. Nothing is computed until
 * at least m_minSourceCount distinct sources are known. Each signal also refreshes a parallel
 * debug list of values with two decimals and source names.
 */
using System.Collections.Generic;
using UnityEngine;

public class SignalCombo : SignalSourceBase, ISignalTarget
{
    public int m_minSourceCount = 2;

    public enum Operation
    {
        Add,
        Mul,
        And,
        Or,
        Xor
    }
    public Operation m_Operation;

    List<ISignalSource> m_sources = null;
    [SerializeField]
    public                                           List<string> m_sourceValuesDebug;

    public void SignalValue( ISignalSource source )
    {
        // The lists are built on first use, so Evaluate, reached only from here, always has them.
        if ( m_sources == null )
        {
            m_sources           = new List<ISignalSource>();
            m_sourceValuesDebug = new List<string>();
        }
        // A source that signals again is not added twice.
        if ( !m_sources.Contains( source ) )
        {
            m_sources.Add( source );
            m_sourceValuesDebug.Add( source.Value.ToString( "0.00" ) );
        }

        for ( int i=0; i<m_sources.Count; i++ )
        {
            m_sourceValuesDebug[i] = m_sources[i].Value.ToString( "0.00" );
            if ( m_sources[i].SourceObject )
                m_sourceValuesDebug[i] += " (" + m_sources[i].SourceObject.name + ")";
        }

        Evaluate();
    }

    void Evaluate()
    {
        // With too few sources, Value keeps its previous setting.
        if ( m_sources.Count < m_minSourceCount )
            return;

        switch( m_Operation )
        {
            case Operation.Add:
                EvaluateAdd();
                break;

            case Operation.Mul:
                EvaluateMul();
                break;

            case Operation.And:
                EvaluateAnd();
                break;

            case Operation.Or:
                EvaluateOr();
                break;

            case Operation.Xor:
                EvaluateXor();
                break;
        }
    }

    void EvaluateAdd()
    {
        float v = 0.0f;
        foreach( var source in m_sources )
        {
            v += source.Value;
        }
        Value = v;
    }
    
    void EvaluateMul()
    {
        // Starts at 1; sources 0.5 and 0.8 give 0.4, and any zero gives 0.
        float v = 1.0f;
        foreach( var source in m_sources )
        {
            v *= source.Value;
        }
        Value = v;
    }

    void EvaluateAnd()
    {
        bool v = true;
        foreach( var source in m_sources )
        {
            // A source counts as on only when its value is above zero; negative values count as
            // off.
            v &= source.Value > 0.0f;
        }
        Value = v ? 1.0f : 0.0f;
    }

    void EvaluateOr()
    {
        bool v = false;
        foreach( var source in m_sources )
        {
            v |= source.Value > 0.0f;
        }
        Value = v ? 1.0f : 0.0f;
    }

    void EvaluateXor()
    {
        float sum = 0.0f;
        for ( int i=0; i<m_sources.Count; i++ )
        {
            sum += m_sources[i].Value > 0.0f ? 1.0f : 0.0f;
        }
        // Exactly one active source gives 1; with values 1, 0 and 2, two are active, so the result
        // is 0.
        Value = ( sum == 1.0f ) ? 1.0f : 0.0f;
    }
}
