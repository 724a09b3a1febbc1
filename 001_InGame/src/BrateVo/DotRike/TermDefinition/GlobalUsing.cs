// The term classes are reached as TermDefinition.<Class>.<Key> from the InGame namespace as well,
// where BrateVo.DotRike.TermDefinition is not an enclosing namespace.
global using TermDefinition = BrateVo.DotRike.TermDefinition;
