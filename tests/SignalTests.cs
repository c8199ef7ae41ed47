using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class SignalTests
{
    [Fact]
    public void J10_SignalsCombineInvertAndFireEvents()
    {
        World.Start();
        int fired = 0;
        SignalSourceBase a = null, b = null;
        World.Load(() =>
        {
            var toEvent = World.Add<SignalToEvent>("ToEvent");
            var slot = new SignalToEvent.Slot { KeyValue = 1, Event = new UnityEvent() };
            slot.Event.AddPersistentListener(() => fired++);
            toEvent.Slots.Add(slot);
            var not = World.Add<SignalNot>("Not", n => { n.m_SignalSource.m_SignalTarget = toEvent.gameObject; n.m_SignalSource.m_hasDefaultValue = false; });
            var combo = World.Add<SignalCombo>("Combo", c =>
            {
                c.m_Operation = SignalCombo.Operation.And;
                c.m_SignalSource.m_SignalTarget = not.gameObject;
                c.m_SignalSource.m_hasDefaultValue = false;
            });
            a = World.Add<SignalSourceBase>("A", s => s.m_SignalSource.m_SignalTarget = combo.gameObject);
            b = World.Add<SignalSourceBase>("B", s => s.m_SignalSource.m_SignalTarget = combo.gameObject);
        });

        a.Value = 1;
        b.Value = 1;
        Assert.Equal(0, fired);
        b.Value = 0;
        Assert.Equal(1, fired);
    }
}
