/*
 * Wraps one property of a Prism BindableBase object as a standalone bindable Value, reading and
 * writing it through delegates compiled from a property expression. Changes observed on the source
 * property raise PropertyChanged for Value, and an optional callback runs after each set. The
 * converting overload maps values both ways, applying the forward conversion to reads and
 * notifications and the back conversion to writes. Dispose ends the change subscription.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System.Linq.Expressions;
using System.Reactive.Linq;

namespace PrinoRa.Wpf.Model;

public class PropertyWrapper<TProperty> : BindableBase, IDisposable
{
    private readonly System.Reactive.Disposables.CompositeDisposable _disposables = [];
    private readonly Action<TProperty>? _callbackOnSet;
    private readonly Func<TProperty> _getter;
    private readonly Action<TProperty> _setter;

    public PropertyWrapper(Func<TProperty> getter, Action<TProperty> setter, IObservable<TProperty> observer, Action<TProperty>? callbackOnSet = null)
    {
        _callbackOnSet = callbackOnSet;
        // The emitted value is ignored; bindings re-read Value through the getter, and the
        // subscription lives in _disposables so Dispose stops it.
        observer.Subscribe(_ => RaisePropertyChanged(nameof(Value))).AddTo(_disposables);
        _getter = getter;
        _setter = setter;
    }

    public TProperty Value
    {
        get => _getter();
        set
        {
            _setter(value);
            // The callback runs only after the setter has written, and receives the wrapper-side
            // value, which in the converting overload is the TResult before convertBack.
            _callbackOnSet?.Invoke(value);
        }
    }

    public void Dispose()
    {
        _disposables.Dispose();
    }
}

public static class PropertyWrapper
{
    private static Action<TSubject, TProperty> CreateSetAccessor<TSubject, TProperty>(Expression<Func<TSubject, TProperty>> propertySelector)
        where TSubject : BindableBase
    {
        // The selector body must be a direct property access such as x => x.Name; any other shape
        // fails these casts at run time.
        System.Reflection.PropertyInfo lhsInfo = (System.Reflection.PropertyInfo)((MemberExpression)propertySelector.Body).Member;
        ParameterExpression lhsParameter = Expression.Parameter(typeof(TSubject), "self");
        ParameterExpression rhsParameter = Expression.Parameter(typeof(TProperty), "value");
        var lambda = Expression.Lambda<Action<TSubject, TProperty>>(
            Expression.Assign(
                Expression.Property(lhsParameter, lhsInfo),
                rhsParameter),
            lhsParameter,
            rhsParameter);

        return lambda.Compile();
    }

    public static PropertyWrapper<TProperty> ToPropertyWrapper<TSubject, TProperty>(
       this TSubject subject,
       Expression<Func<TSubject, TProperty>> property,
       Action<TProperty>? callbackOnSet = null)
        where TSubject : BindableBase
    {
        // getter を取得
        Func<TSubject, TProperty> getter = property.Compile();

        Action<TSubject, TProperty> setter = CreateSetAccessor(property);

        return new PropertyWrapper<TProperty>(
            () => getter(subject),
            value => setter(subject, value),
            subject.ObserveProperty(property),
            callbackOnSet);
    }

    public static PropertyWrapper<TResult> ToPropertyWrapper<TSubject, TProperty, TResult>(
        this TSubject subject,
        Expression<Func<TSubject, TProperty>> property,
        Func<TProperty, TResult> convert,
        Func<TResult, TProperty> convertBack,
        Action<TResult>? callbackOnSet = null)
        where TSubject : BindableBase
    {
        // getter を取得
        Func<TSubject, TProperty> getter = property.Compile();

        Action<TSubject, TProperty> setter = CreateSetAccessor(property);

        return new PropertyWrapper<TResult>(
            () => convert(getter(subject)),
            value => setter(subject, convertBack(value)),
            subject.ObserveProperty(property).Select(convert),
            callbackOnSet);
    }
}
